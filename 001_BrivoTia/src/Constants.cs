using System;
using System.IO;

namespace BrivoTia
{
    public static class Constants
    {
        /// <summary>
        /// SQLite cache of the shop catalogue, in the user's data folder.
        /// </summary>
        public static string DatabasePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "BrivoTia.db3");

        /// <summary>
        /// Size order used to sort size attributes and variations.
        /// </summary>
        public static readonly string[] Taglie = { "S", "M", "L", "XL", "XXL", "XXXL" };
    }
}
