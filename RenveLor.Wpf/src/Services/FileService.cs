/*
 * Exposes FileServiceBase under the WPF services namespace without adding members.
 */
using RenveLor.Core.Services;

namespace RenveLor.Wpf.Services
{
    public class FileService : FileServiceBase
    {

    }
}
