/*
 * Adds a Home toolbar item that calls CleanUp on the pages of the navigation stack that support
 * it, then pops back to the root page.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrivoTia

{
	public static class Extensions
	{
		public static void AddCommonToolbar(this ContentPage page)
		{
            page.ToolbarItems.Add(new ToolbarItem("Home", "home.png", async () => await ClearPopRootAsync(page)));
        }

        public static void AddCommonToolbar(this Page page)
        {
            page.ToolbarItems.Add(new ToolbarItem("Home", "home.png", async () => await ClearPopRootAsync(page)));
        }

        private static async Task ClearPopRootAsync(Page page)
        {
            // Pages are cleaned while still on the stack. A TabbedPage has its children cleaned
            // only when it does not itself implement ICleanUp, and only one level of children is
            // visited.
            foreach(Page pg in page.Navigation.NavigationStack)
            {
                if (pg is Views.ICleanUp navpage )
                    navpage.CleanUp();
                else if (pg is TabbedPage tp)
                    foreach (Page tpg in tp.Children)
                        if (tpg is Views.ICleanUp pg2)
                            pg2.CleanUp();
            }
            await page.Navigation.PopToRootAsync();
        }
    }
}
