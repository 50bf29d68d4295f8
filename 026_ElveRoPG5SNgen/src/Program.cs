/*
 * Chooses how the tool runs from its command line. Two arguments ending in /s open the silent
 * short form, and one argument opens the full window preset to install or uninstall. Anything else
 * opens the full window for the user to choose. A request that would change nothing ends at once:
 * installing when Settings already reports a current image, or uninstalling when it reports none.
 * Every path returns 0, so the exit code never reports the outcome.
 */
using System;
using System.Windows.Forms;

namespace ElveRo.PG5.SNgen
{
    class Program
    {

        [STAThread]
        static int Main(string[] args)
        {

            // Create settings object
            Settings settings = new Settings();

            // Only /s or /S is accepted as the second argument. For example, "/install /s" runs
            // silently, while "/s /install" exits without doing anything.
            if (args.Length == 2)
            {
                // Check argument /s
                if (args[1] != "/s" && args[1] != "/S")
                {
                    return 0;
                }
                 
                // type of action
                NativeImageForm.Actions nAction = NativeImageForm.Actions.UserChoice;

                // Determine which action to do
                if (args[0] == "/install" || args[0] == "/Install" || args[0] == "/INSTALL")
                {
                    // Do not install if already installed
                    if ( settings.IsImageGenerated())
                        return 0;

                    nAction = NativeImageForm.Actions.Install;
                }
                else if (args[0] == "/uninstall" || args[0] == "/Uninstall" || args[0] == "/UNINSTALL")
                {
                    // Do not uninstall if not installed
                    if ( !settings.IsImageGenerated())
                        return 0;

                    nAction = NativeImageForm.Actions.Uninstall;

                }
                else
                {
                    return 0;
                }
                
                // Action is assigned before Show because Show raises Load, where the form reads it
                // and starts the work. Application.Run then keeps the message loop going until
                // timer2 or the user ends it.
                NativeImageShortForm dlg = new NativeImageShortForm(settings);
                dlg.Action = nAction;
                dlg.Show();

                Application.Run(dlg);
                return 0;
            }
            else if (args.Length == 1)
            {
                NativeImageForm.Actions nAction = NativeImageForm.Actions.UserChoice;

                // Determine which action to do
                if (args[0] == "/install" || args[0] == "/Install" || args[0] == "/INSTALL")
                {
                    // Do not install if already installed
                    if ( settings.IsImageGenerated())
                        return 0;

                    nAction = NativeImageForm.Actions.Install;
                }
                else if (args[0] == "/uninstall" || args[0] == "/Uninstall" || args[0] == "/UNINSTALL")
                {
                        // Do not uninstall if not installed
                    if ( !settings.IsImageGenerated())
                        return 0;

                    nAction = NativeImageForm.Actions.Uninstall;
                }
                else
                {
                    return 0;
                }

                NativeImageForm dlg = new NativeImageForm(settings);
                dlg.Action = nAction;
                dlg.Show();

                Application.Run(dlg);
                return 0;
            }
            else
            {
                // No arguments, or more than two, open the full window in UserChoice mode.
                NativeImageForm dlg = new NativeImageForm(settings);
                dlg.Show();

                Application.Run(dlg);
                return 0;
            }
        }
    }
}
