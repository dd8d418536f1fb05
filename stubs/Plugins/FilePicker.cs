// Stand-in for Plugin.FilePicker (Xamarin.Plugin.FilePicker): picking a file reads its path as one
// line of input and returns its name and bytes; an empty answer or the end of input cancels.
using System.IO;
using System.Threading.Tasks;
using Jalvalia.Stubs;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string fileName, byte[] dataArray)
        {
            FileName = fileName;
            DataArray = dataArray;
        }
        public string FileName { get; }
        public byte[] DataArray { get; }
    }

    public interface IFilePicker
    {
        Task<FileData> PickFile();
    }
}

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new ConsoleFilePicker();
    }

    class ConsoleFilePicker : IFilePicker
    {
        public async Task<FileData> PickFile()
        {
            await Task.Yield();
            var path = Prompt.Ask("[file] path of the file (empty to cancel)")?.Trim();
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            return new FileData(Path.GetFileName(path), File.ReadAllBytes(path));
        }
    }
}
