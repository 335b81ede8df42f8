using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;

namespace BrivoTia
{
    /// <summary>
    /// Turns objects into JSON text or bytes and back. The byte form is gzip-compressed when
    /// compresso is true; that is the form the persistence service replies in.
    /// </summary>
    public static class Serializzatore<T>
    {
        public static string SerializzaString(T oggetto)
        {
            return JsonConvert.SerializeObject(oggetto);
        }

        public static T DeserializzaString(string testo)
        {
            // New objects, not the ones a getter hands back (e.g. a shared default VAT code).
            return JsonConvert.DeserializeObject<T>(testo, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
        }

        public static byte[] Serializza(T oggetto, bool compresso)
        {
            var dati = Encoding.UTF8.GetBytes(SerializzaString(oggetto));
            if (!compresso)
                return dati;

            using (var ms = new MemoryStream())
            {
                using (var gz = new GZipStream(ms, CompressionLevel.Fastest))
                    gz.Write(dati, 0, dati.Length);
                return ms.ToArray();
            }
        }

        public static T Deserializza(byte[] dati, bool compresso)
        {
            if (dati == null || dati.Length == 0)
                return default;
            if (compresso)
            {
                using (var gz = new GZipStream(new MemoryStream(dati), CompressionMode.Decompress))
                using (var ms = new MemoryStream())
                {
                    gz.CopyTo(ms);
                    dati = ms.ToArray();
                }
            }
            return DeserializzaString(Encoding.UTF8.GetString(dati));
        }

        /// <summary>
        /// Deep copy through a JSON round trip.
        /// </summary>
        public static T BinaryClone(T oggetto)
        {
            return oggetto == null ? default : DeserializzaString(SerializzaString(oggetto));
        }
    }
}
