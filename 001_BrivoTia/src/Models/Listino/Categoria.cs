/*
 * Describes a category with a background colour and a foreground colour, each kept as four double
 * channels so that they serialize plainly. Each colour is rebuilt as a Xamarin.Forms Color when
 * read.
 */
using Xamarin.Forms;

namespace BrivoTia.Models.Listino
{
    public class Categoria : Item
    {
        // red
        public double A { get; set; }
        public double R { get; set; }

        // green
        public double G { get; set; }

        // blue
        public double B { get; set; }

        // red
        public double ForeA { get; set; }
        public double ForeR { get; set; }

        // green
        public double ForeG { get; set; }

        // blue
        public double ForeB { get; set; }
        public int Priorita { get; set; }
        public string Name { get; set; }

        public Color Color
        {
            get
            {
                // The channels go to FromRgba as doubles, which Xamarin.Forms expects in the range
                // 0 to 1, with A as the alpha.
                return Color.FromRgba(R, G, B, A);
            }
        }

        public Color ForeColor
        {
            get
            {
                return Color.FromRgba(ForeR, ForeG, ForeB, ForeA);
            }
        }

        public bool Attivo
        {
            get; set;
        }
    }
}
