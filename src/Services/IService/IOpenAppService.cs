/*
 * Declares an asynchronous launch of a URI string that returns a bool.
 */
using System.Threading.Tasks;

namespace Jalvalia.Services.IService
{
    public interface IOpenAppService
    {
        Task<bool> Launch(string uri);
    }
}
