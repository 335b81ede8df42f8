/*
 * Exports a StringBuilder's text asynchronously as a text export.
 */
using System.Text;
using System.Threading.Tasks;

namespace BrivoTia.Services
{
    public interface IFileExporter
    {
        Task ExportTxtAsync(StringBuilder builder);
    }
}
