using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElveRo.PG5;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.ModemDialogs;
using Xunit;

namespace ElveRo.Tests.PG5Lib
{
    /// <summary>The modem list dialogs over the modem file beside TalbeNor.dll, driven as a user would.</summary>
    public class ModemListTests
    {
        /// <summary>
        /// The language manager reads its dictionaries from the start-up folder, which for the test host is not
        /// this one: the dictionary shipped beside TalbeNor.dll is put where it keeps the dictionaries it read.
        /// </summary>
        internal static void UseShippedDictionary()
        {
            SortedList dictionaries = (SortedList)typeof(LanguageManager).GetField("dictionaryList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            dictionaries["TalbeNor.saiatext"] = IniStructure.ReadIni(Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), "TalbeNor.saiatext"));
        }

        private static Form Top() => Application.OpenForms.Count == 0 ? null : Application.OpenForms[Application.OpenForms.Count - 1];

        private static T Find<T>(Form form, string sName) where T : Control => (T)form.Controls.Find(sName, true).Single();

        [Fact]
        public void AddedEditedAndRemovedModemsAreSavedToTheModemFile()
        {
            string sModemFile = LanverexLib.GetPcdModemFilePath();
            string sShipped = File.ReadAllText(sModemFile);
            UseShippedDictionary();

            // each step waits for its window to be on top
            var steps = new List<KeyValuePair<string, Action<Form>>>
            {
                new KeyValuePair<string, Action<Form>>("ModemListDialog", f => Find<Button>(f, "buttonNew").PerformClick()),
                // no name: refused with one box, the dialog stays open for the name
                new KeyValuePair<string, Action<Form>>("EditModemDialog", f => Find<Button>(f, "buttonOK").PerformClick()),
                new KeyValuePair<string, Action<Form>>("MessageBoxForm", f => f.DialogResult = DialogResult.OK),
                new KeyValuePair<string, Action<Form>>("EditModemDialog", f =>
                {
                    Find<TextBox>(f, "textBox1").Text = "Test GSM";
                    Find<TextBox>(f, "textBox2").Text = "ATZ";
                    Find<TextBox>(f, "textBox3").Text = "ATH0";
                    Find<Button>(f, "buttonOK").PerformClick();
                }),
                new KeyValuePair<string, Action<Form>>("ModemListDialog", f =>
                {
                    Find<ListView>(f, "listView1").Items.Cast<ListViewItem>().Single(i => i.Text == "Test GSM").Focused = true;
                    Find<Button>(f, "buttonEdit").PerformClick();
                }),
                new KeyValuePair<string, Action<Form>>("EditModemDialog", f =>
                {
                    Find<TextBox>(f, "textBox2").Text = "AT+CPIN=1234";
                    Find<Button>(f, "buttonOK").PerformClick();
                }),
                new KeyValuePair<string, Action<Form>>("ModemListDialog", f =>
                {
                    Find<ListView>(f, "listView1").Items.Cast<ListViewItem>().Single(i => i.Text == "Generic Hayes").Focused = true;
                    Find<Button>(f, "buttonDelete").PerformClick();
                }),
                new KeyValuePair<string, Action<Form>>("MessageBoxForm", f => f.DialogResult = DialogResult.Yes),
                new KeyValuePair<string, Action<Form>>("ModemListDialog", f => Find<Button>(f, "buttonOK").PerformClick()),
            };

            int iStep = 0;
            Stopwatch time = Stopwatch.StartNew();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form top = Top();
                if (time.Elapsed.TotalSeconds > 30)
                {
                    // cancelled, not closed (a dialog closing with OK asks again for what it refused), till all have ended
                    foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToArray())
                        form.DialogResult = DialogResult.Cancel;
                    return;
                }
                if (iStep < steps.Count && top != null && top.Visible && top.GetType().Name == steps[iStep].Key)
                {
                    // posted, so that a window the step opens runs its loop after this tick (the timer ticks within it)
                    Action<Form> step = steps[iStep++].Value;
                    top.BeginInvoke(step, top);
                }
            };
            try
            {
                DialogResult result;
                using (ModemListDialog dialog = new ModemListDialog())
                {
                    timer.Start();
                    result = dialog.ShowDialog();
                    timer.Stop();
                }

                Assert.Equal(steps.Count, iStep);
                Assert.Equal(DialogResult.OK, result);
                LanverexLib.PcdModemData[] modems = LanverexLib.ReadPcdModemFile(sModemFile).Cast<LanverexLib.PcdModemData>().ToArray();
                Assert.Equal(new[] { "Factory Default", "Test GSM" }, modems.Select(m => m.ModemName).ToArray());
                Assert.Equal("AT+CPIN=1234", modems[1].PcdInit);
                Assert.Equal("ATH0", modems[1].PcdReset);
                Assert.True(LanverexLib.IsModemValid("Test GSM"));
                Assert.False(LanverexLib.IsModemValid("Generic Hayes"));
            }
            finally
            {
                timer.Dispose();
                File.WriteAllText(sModemFile, sShipped);
            }
        }
    }
}
