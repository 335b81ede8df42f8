using MailKit.Net.Imap;
using Newtonsoft.Json;
using BrivoTia.Models;
using BrivoTia.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    public partial class ScaricoPage : ContentPage, ICleanUp
    {
    }
}
