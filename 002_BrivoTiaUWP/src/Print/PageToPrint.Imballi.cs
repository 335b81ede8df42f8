/*
 * Builds one section of a printed page: a bordered table with a fixed title, two heading rows and
 * one data row whose cells each hold a single space. The caller supplies two brushes: one for
 * every border line and one for the heading background. The method creates a seven-column grid,
 * then adds each row definition before placing cells in that row. The cells in each row reuse the
 * same column pairs, so headings and data line up. Before building the data row it also prepares
 * condition strings and a start date, and it blocks on tr() to fill a document list.
 */
using MySql.Data.MySqlClient;
using BrivoTia.Data;
using BrivoTia.Models.Accounts;
using BrivoTia.Models.Anagrafiche;
using BrivoTia.Models.Calendario;
using BrivoTia.Models.Documenti;
using BrivoTia.Models.Documenti.Clienti;
using BrivoTia.Models.Iva;
using BrivoTia.Utils;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Windows.Graphics.Printing;
using Windows.UI;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Printing;
using Windows.UI.Xaml.Shapes;
using Xamarin.Forms.Platform.UWP;

namespace BrivoTia.UWP.Print
{
    public sealed partial class PageToPrint : Page
    {


        #region Imballi a rendere

        /// <summary>
        /// Returns a new grid that is not yet in any visual tree. colorebold draws all lines and
        /// sfondo fills only the heading cells, so the data row takes whatever background its
        /// container has.
        /// </summary>
        private static Grid GetImballi(DocumentoUscita doc, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            Grid grid1 = new Grid();
            grid1.BorderBrush = colorebold;
            // The outer grid draws its own edge on all four sides. The inner cells add only a left
            // or bottom edge, so no line is drawn twice.
            grid1.BorderThickness = new Thickness() { Bottom = 1, Left = 1, Right = 1, Top = 1 };
            // The first column gets 2 star units and the other six get 1 each, 8 units in total.
            // On an 800-unit-wide grid that gives 200 for the description column and 100 for each
            // of the others.
            ColumnDefinition primacolonna = new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) };
            ColumnDefinition secondacolonna = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) };
            ColumnDefinition terzacolonna = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) };
            ColumnDefinition quartacolonna = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) };
            ColumnDefinition quintacolonna = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) };
            ColumnDefinition sestacolonna = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) };
            ColumnDefinition settimacolonna = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) };
            grid1.ColumnDefinitions.Add(primacolonna);
            grid1.ColumnDefinitions.Add(secondacolonna);
            grid1.ColumnDefinitions.Add(terzacolonna);
            grid1.ColumnDefinitions.Add(quartacolonna);
            grid1.ColumnDefinitions.Add(quintacolonna);
            grid1.ColumnDefinitions.Add(sestacolonna);
            grid1.ColumnDefinitions.Add(settimacolonna);
            #region Intestazione
            // This one size is used for every text cell in the table, headings and data alike.
            int fontsize = 8;
            // Auto height makes each heading row only as tall as its text.
            RowDefinition primarigadescrizione = new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) };
            grid1.RowDefinitions.Add(primarigadescrizione);
            TextBlock boldtext = new TextBlock() { FontSize = fontsize, Text = "SITUAZIONE IMBALLI A RENDERE CAUZIONATI", HorizontalTextAlignment = TextAlignment.Center };
            // The title cell spans all seven columns (set below), and its bottom edge separates it
            // from the column headings.
            Border border1 = new Border() { Child = boldtext, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness() { Bottom = 1 } };
            grid1.Children.Add(border1);
            Grid.SetColumn(border1, 0);
            Grid.SetRow(border1, 0);
            Grid.SetColumnSpan(border1, 7);

            // Each group heading below spans two columns: "Saldo" covers 1–2, "Da rendere" covers
            // 3–4 and "Cauzione" covers 5–6. The left edge on each one draws the divider between
            // groups.
            RowDefinition rigadescrizione = new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) };
            grid1.RowDefinitions.Add(rigadescrizione);
            TextBlock descrizione = new TextBlock() { FontSize = fontsize, Text = "Descrizione", HorizontalTextAlignment = TextAlignment.Center };
            // Column 0 sits against the grid's outer edge, so its cells need no border of their
            // own.
            Border border2 = new Border() { Child = descrizione, Background = sfondo };
            grid1.Children.Add(border2);
            Grid.SetColumn(border2, 0);
            Grid.SetRow(border2, 1);
            TextBlock saldo = new TextBlock() { FontSize = fontsize, Text = "Saldo", HorizontalTextAlignment = TextAlignment.Center };
            Border border3 = new Border() { Child = saldo, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness() { Left = 1 } };
            grid1.Children.Add(border3);
            Grid.SetColumn(border3, 1);
            Grid.SetRow(border3, 1);
            Grid.SetColumnSpan(border3, 2);
            TextBlock arendere = new TextBlock() { FontSize = fontsize, Text = "Da rendere", HorizontalTextAlignment = TextAlignment.Center };
            Border border4 = new Border() { Child = arendere, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness() { Left = 1 } };
            grid1.Children.Add(border4);
            Grid.SetColumn(border4, 3);
            Grid.SetRow(border4, 1);
            Grid.SetColumnSpan(border4, 2);
            TextBlock cauzione = new TextBlock() { FontSize = fontsize, Text = "Cauzione", HorizontalTextAlignment = TextAlignment.Center };
            Border border5 = new Border() { Child = cauzione, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness() { Left = 1 } };
            grid1.Children.Add(border5);
            Grid.SetColumn(border5, 5);
            Grid.SetRow(border5, 1);
            Grid.SetColumnSpan(border5, 2);


            // This row splits each two-column group into sub-columns. Only the first sub-column of
            // each pair has a left edge, so the two halves of a group share a single framed block
            // with no line between them.
            RowDefinition rigadescrizione2 = new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) };
            grid1.RowDefinitions.Add(rigadescrizione2);
            TextBlock imballooCassa = new TextBlock() { FontSize = fontsize, Text = "imballo o cassa", HorizontalTextAlignment = TextAlignment.Center };
            Border border101 = new Border() { Child = imballooCassa, Background = sfondo };
            grid1.Children.Add(border101);
            Grid.SetColumn(border101, 0);
            Grid.SetRow(border101, 2);
            TextBlock prec = new TextBlock() { FontSize = fontsize, Text = "prec.", HorizontalTextAlignment = TextAlignment.Center };
            Border border11 = new Border() { Child = prec, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness() { Left = 1 } };
            grid1.Children.Add(border11);
            Grid.SetColumn(border11, 1);
            Grid.SetRow(border11, 2);
            TextBlock att = new TextBlock() { FontSize = fontsize, Text = "attuale", HorizontalTextAlignment = TextAlignment.Center };
            Border border22 = new Border() { Child = att, Background = sfondo };
            grid1.Children.Add(border22);
            Grid.SetColumn(border22, 2);
            Grid.SetRow(border22, 2);
            TextBlock prelevati = new TextBlock() { FontSize = fontsize, Text = "prelev.", HorizontalTextAlignment = TextAlignment.Center };
            Border border33 = new Border() { Child = prelevati, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness() { Left = 1 } };
            grid1.Children.Add(border33);
            Grid.SetColumn(border33, 3);
            Grid.SetRow(border33, 2);
            TextBlock resi = new TextBlock() { FontSize = fontsize, Text = "resi", HorizontalTextAlignment = TextAlignment.Center };
            Border border44 = new Border() { Child = resi, Background = sfondo };
            grid1.Children.Add(border44);
            Grid.SetColumn(border44, 4);
            Grid.SetRow(border44, 2);
            TextBlock importo = new TextBlock() { FontSize = fontsize, Text = "imp.", HorizontalTextAlignment = TextAlignment.Center };
            Border border66 = new Border() { Child = importo, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness() { Left = 1 } };
            grid1.Children.Add(border66);
            Grid.SetColumn(border66, 5);
            Grid.SetRow(border66, 2);
            TextBlock totale = new TextBlock() { FontSize = fontsize, Text = "tot.", HorizontalTextAlignment = TextAlignment.Center };
            Border border77 = new Border() { Child = totale, Background = sfondo };
            grid1.Children.Add(border77);
            Grid.SetColumn(border77, 6);
            Grid.SetRow(border77, 2);

            #endregion
            // Row index 3 is the first free row after the three heading rows, which use indices 0
            // to 2.
            int j = 3;
            // Each array holds one string of the form Causale <> 'Name'. The name is the enum
            // member's text from ToString(), so renaming that enum member changes the string.
            string[] caus = new string[1] { "Causale <> '" + CausaleDocumentoIngresso.Giacenza.ToString() + "'" };
            string[] caus1 = new string[1] { "Causale <> '" + CausaleDocumentoUscita.Due.ToString() + "'" };

            DateTime dataini = new DateTime(2015, 1, 1); //dal
            List<DocumentoUscita> list4 = null;
            // .Result blocks the calling thread until the task started by Task.Run finishes. If
            // tr() throws, the error reaches this method wrapped in an AggregateException.
            list4 = Task.Run(() => tr()).Result;

            // Star height lets this row take whatever vertical space is left after the three Auto
            // rows, when the grid is given a fixed height. For example, a 200-tall grid with
            // heading rows of 12 each leaves 164 for this row.
            RowDefinition rigarow = new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) };
            grid1.RowDefinitions.Add(rigarow);
            // The data cells hold only a space, so this row draws an empty framed line under the
            // headings.
            TextBlock codice = new TextBlock() { FontSize = fontsize, Text = " ", HorizontalTextAlignment = TextAlignment.Center };
            Border borderdati = new Border() { Child = codice };
            grid1.Children.Add(borderdati);
            Grid.SetColumn(borderdati, 0);
            Grid.SetRow(borderdati, j);
            TextBlock campoimballatop = new TextBlock() { FontSize = fontsize, Text = " ", HorizontalTextAlignment = TextAlignment.Center };
            // Data cells reuse the heading spans (1–2, 3–4, 5–6) and their left edges, so the
            // vertical lines continue straight down from the headings.
            Border borderconcodice = new Border() { Child = campoimballatop, BorderBrush = colorebold, BorderThickness = new Thickness() { Left = 1 } };
            grid1.Children.Add(borderconcodice);
            Grid.SetColumn(borderconcodice, 1);
            Grid.SetRow(borderconcodice, j);
            Grid.SetColumnSpan(borderconcodice, 2);
            TextBlock campoimballatoa = new TextBlock() { FontSize = fontsize, Text = " ", HorizontalTextAlignment = TextAlignment.Center };
            Border borderconrif = new Border() { Child = campoimballatoa, BorderBrush = colorebold, BorderThickness = new Thickness() { Left = 1 } };

            grid1.Children.Add(borderconrif);
            Grid.SetColumn(borderconrif, 3);
            Grid.SetRow(borderconrif, j);
            Grid.SetColumnSpan(borderconrif, 2);
           
            TextBlock codcl = new TextBlock() { FontSize = fontsize, Text = " ", HorizontalTextAlignment = TextAlignment.Center };
            Border bordercodcl = new Border() { Child = codcl, BorderBrush = colorebold, BorderThickness = new Thickness() { Left = 1 } };
         
            grid1.Children.Add(bordercodcl);
            Grid.SetColumn(bordercodcl, 5);
            Grid.SetRow(bordercodcl, j);
            Grid.SetColumnSpan(bordercodcl, 2);
            // Only the layout is complete at this point; the caller must add the grid to the page
            // to print it.
            return grid1;
        }

        #endregion
    }
}
