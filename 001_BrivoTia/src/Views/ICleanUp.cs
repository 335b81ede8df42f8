/*
 * Declares one CleanUp method for implementers to carry out.
 */
using System.Net.Mail;

namespace BrivoTia.Views
{
    interface ICleanUp {void CleanUp(); }
}
