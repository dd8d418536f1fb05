// Stand-in for ZXing.Mobile (ZXing.Net.Mobile): the scanner reads the text of the scanned code as one
// line of input; an empty answer or the end of input cancels. The result is ZXing.Net's own Result.
using System.Threading.Tasks;
using Jalvalia.Stubs;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public string TopText { get; set; }
        public string BottomText { get; set; }

        public async Task<Result> Scan()
        {
            await Task.Yield();
            var text = Prompt.Ask($"[scan] {TopText} {BottomText} (text of the code, empty to cancel)")?.Trim();
            return string.IsNullOrEmpty(text) ? null : new Result(text, null, null, BarcodeFormat.QR_CODE);
        }
    }
}
