// Stand-in for Plugin.FilePicker (no registry serves it): the device's file dialog becomes a
// prompt on the console that asks for a file's path.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public Stream GetStream() => File.OpenRead(FilePath);
    }

    public interface IFilePicker
    {
        Task<FileData> PickFile(string[] allowedTypes = null);
    }
}

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new ConsoleFilePicker();
    }

    /// <summary>
    /// Asks for a path on the console; an empty answer or a missing file cancels (null).
    /// </summary>
    internal class ConsoleFilePicker : IFilePicker
    {
        public Task<FileData> PickFile(string[] allowedTypes = null)
        {
            Console.Write("File" + (allowedTypes == null ? "" : " (" + string.Join(" ", allowedTypes) + ")") + ": ");
            var path = Console.ReadLine()?.Trim();
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return Task.FromResult<FileData>(null);
            return Task.FromResult(new FileData() { FileName = Path.GetFileName(path), FilePath = path });
        }
    }
}
