/*
 * Drives the real main and email forms end to end. Each test resets the user settings, starts the
 * main window (which opens the email window) and feeds readings through the device text file. It
 * raises timer ticks and control events by reflection instead of waiting for them. Mail goes to a
 * local SMTP server, and the delivered messages are read from the maildir that MAILDIR names.
 * Tests run one at a time because they share the settings store, the device file, the maildir and
 * the message loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TEMPerV21;
using TEMPerV21.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The jobs of the main window and the email window, run through the forms as the program joins
// them. Mail goes to the SMTP stand-in that tests/run.sh starts; MAILDIR names its maildir.
public class EmailTests : IDisposable
{
    /// <summary>
    /// Private instance members: the forms' timer fields and the controls' protected On... methods.
    /// </summary>
    const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
    TEMPer2 main;
    Email email;

    /// <summary>
    /// Every test starts from the defaults plus a complete account, so each test changes only what
    /// it checks; slider value 60 means a one-minute interval.
    /// </summary>
    public EmailTests()
    {
        // No reading exists until a test writes one; File.Delete does nothing when the file is
        // missing.
        File.Delete("temper-device.txt");
        Settings.Default.Reset();
        Settings.Default.fromemail = "sender";
        Settings.Default.mailpop3smtp = "example.com";
        // Goes through the encrypting setter, so the stored value is not plain text.
        Settings.Default.fromemailpassword = "secret";
        Settings.Default.popsmtp = "localhost";
        Settings.Default.toemail = "a@example.com";
        Settings.Default.toemail2 = "b@example.com";
        Settings.Default.sendName = "Lab";
        Settings.Default.Email_enableFlag = true;
        Settings.Default.Email_hScrollBar = 60;
    }

    public void Dispose()
    {
        if (email != null) email.Dispose();
        if (main != null) main.Dispose();
    }

    void Start()
    {
        // Show raises Load, which takes the first reading and shows the email window.
        main = new TEMPer2();
        main.Show();
        email = main.email;
    }

    T Find<T>(Control root, string name) where T : Control
    {
        // Searches all nested controls; Single fails the test if the name is missing or appears
        // more than once.
        return (T)root.Controls.Find(name, true).Single();
    }

    System.Windows.Forms.Timer Timer(object form, string name)
    {
        // Reads a private timer field by name; a renamed field makes GetField return null and
        // GetValue throw.
        return (System.Windows.Forms.Timer)form.GetType().GetField(name, Hidden).GetValue(form);
    }

    // Raises an event the way the control raises it itself, through its protected On... method.
    void Raise(object target, string method, EventArgs e)
    {
        // Looks the method up by the exact runtime type of e, so OnScroll needs a ScrollEventArgs
        // and OnTick a plain EventArgs.
        target.GetType().GetMethod(method, Hidden, null, new[] { e.GetType() }, null).Invoke(target, new object[] { e });
    }

    void Tick(object form, string timer)
    {
        // Runs the timer's Tick handlers at once on this thread, whatever its Interval or Enabled
        // state.
        Raise(Timer(form, timer), "OnTick", EventArgs.Empty);
    }

    void Reading(string line)
    {
        // The pause gives the file a write time different from the previous one; with an equal
        // time, the main form treats the write as the same reading and skips it.
        Thread.Sleep(20);
        File.WriteAllText("temper-device.txt", line);
        Tick(main, "timer_device");
    }

    void PumpUntil(Func<bool> done, int seconds = 30)
    {
        // Returns quietly at the deadline; the caller's assertion then reports the failure.
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!done() && DateTime.Now < end)
        {
            // Runs queued window messages, so updates posted to the UI thread, such as the send
            // counter, get applied.
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }

    string Counter()
    {
        // The text reads successes/attempts, so one failed send shows 0/1.
        return Find<Label>(email, "lb_allmail").Text;
    }

    string[] Mails()
    {
        // Delivered messages land in the maildir's new subfolder, one file each.
        return Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("MAILDIR"), "new"));
    }

    // Clicks Apply and closes the message box it shows; returns the box's text.
    string Apply()
    {
        // Stays null if no message box appears before the click returns.
        string text = null;
        // PerformClick blocks while the modal box is open. This timer ticks inside the box's own
        // message loop, finds the box among the open forms, copies its text from a private field
        // and closes it.
        var closer = new System.Windows.Forms.Timer { Interval = 100 };
        closer.Tick += (s, e) =>
        {
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
            if (box == null) return;
            text = (string)box.GetType().GetField("msgbox_text", Hidden).GetValue(box);
            closer.Stop();
            box.Close();
        };
        closer.Start();
        Find<Button>(email, "btn_applyemail").PerformClick();
        closer.Dispose();
        return text;
    }

    [Fact]
    public void StartShowsBothWindowsAndTheReadingsOfBothSensors()
    {
        // Written before Start, so Load records 24.5 and 18.0 as the first reading.
        File.WriteAllText("temper-device.txt", "1 24.5 18.0");
        Start();
        Assert.True(main.Visible && email.Visible);
        Reading("1 26.5 20.0");
        // Inner readings 24.5 and 26.5 give 26.50, 24.50 and 25.50; outer readings 18 and 20 give
        // 20.00, 18.00 and 19.00.
        Assert.Equal(new[] { "26.50", "26.50", "24.50", "25.50", "20.00", "20.00", "18.00", "19.00" },
            new[] { main.lb_currentTemper, main.lb_maxTemper, main.lb_minTemper, main.lb_avgTemper,
                    main.lbltemp, main.lblmaxtemp, main.lblmintemp, main.lblavgtemp }.Select(l => l.Text));

        File.Delete("temper-device.txt");
        // Two failing ticks must log only one no-device line and leave the last values on screen.
        Tick(main, "timer_device");
        Tick(main, "timer_device");
        Assert.Single(main.richTextBox_log.Lines, l => l.StartsWith("no device found"));
        Assert.Equal("26.50", main.lb_currentTemper.Text);

        Reading("2 25.0");
        Assert.Equal("25.00", main.lb_currentTemper.Text);
        Assert.Equal("", main.lbltemp.Text);
    }

    [Fact]
    public void LoadFillsTheFieldsAndStartsTheSavedMode()
    {
        Settings.Default.Email_1by1Flag = true;
        // Slider 75 means 75 - 59 = 16 minutes, which is 960000 ms.
        Settings.Default.Email_hScrollBar = 75;
        Start();
        Assert.Equal("sender", Find<TextBox>(email, "tbx_sendEMailName").Text);
        Assert.Equal("b@example.com", Find<TextBox>(email, "tbx_receviceEmailName2").Text);
        Assert.Equal("localhost", Find<TextBox>(email, "textBox4").Text);
        Assert.Equal("16", Find<TextBox>(email, "tbx_TimeInterval").Text);
        Assert.Equal(960000, Timer(email, "timer1by1Email").Interval);
        Assert.True(Find<CheckBox>(email, "checkBox_1by1").Checked);
        Assert.True(Timer(email, "timer1by1Email").Enabled);
        Assert.False(Timer(email, "timerAlarmEmail").Enabled);
    }

    [Fact]
    public void EachEmailTypeFillsHostAndDomain()
    {
        Start();
        var combo = Find<ComboBox>(email, "comboBox_emailType");
        // Lists, in index order, the host and domain that each mail type fills in.
        string[][] expected = {
            new[] { "smtp.live.com", "live.cn" }, new[] { "smtp.live.com", "msn.com" },
            new[] { "smtp.gmail.com", "gmail.com" }, new[] { "mail.obtafen.com", "obtafen.com" },
            new[] { "smtp.163.com", "163.com" } };
        Assert.Equal(5, combo.Items.Count);
        for (int i = 0; i < 5; i++)
        {
            combo.SelectedIndex = i;
            Assert.Equal(expected[i], new[] { Find<TextBox>(email, "textBox4").Text, Find<TextBox>(email, "textBox5").Text });
        }
    }

    [Fact]
    public void ApplySavesValidFieldsOnly()
    {
        // Saves first, so each Reload below returns this test's values rather than an earlier
        // file.
        Settings.Default.Save();
        Start();
        Find<TextBox>(email, "tbx_receviceEmailName").Text = "c@example.com";
        Assert.Equal("Save successfully!", Apply());
        Settings.Default.Reload();
        Assert.Equal("c@example.com", Settings.Default.toemail);

        // Apply refuses an address without @, and also refuses an empty password even when the
        // address is valid.
        Find<TextBox>(email, "tbx_receviceEmailName").Text = "bob";
        Assert.Equal("Failed to save the settings are incorrect!", Apply());
        Find<TextBox>(email, "tbx_receviceEmailName").Text = "d@example.com";
        Find<TextBox>(email, "tbx_sendEMailPassword").Text = "";
        Assert.Equal("Failed to save the settings are incorrect!", Apply());
        Settings.Default.Reload();
        Assert.Equal("c@example.com", Settings.Default.toemail);
        Assert.Equal("secret", Settings.Default.fromemailpassword);
        // The raw stored value is encrypted, yet the property still returns the original password.
        Assert.NotEqual("secret", Settings.Default["fromemailpassword"]);
    }

    [Fact]
    public void SliderBandsSetSecondsMinutesAndHours()
    {
        Start();
        var bar = Find<HScrollBar>(email, "hScrollBar_EmailInterval");
        // Band edges: 59 stays in seconds, 60 starts minutes at 1, 118 ends them at 59, 119 starts
        // hours at 1, and 180 - 118 = 62 hours.
        var cases = new[] { Tuple.Create(59, "59", "seconds", 59000), Tuple.Create(60, "1", "minuts", 60000),
            Tuple.Create(118, "59", "minuts", 3540000), Tuple.Create(119, "1", "hours", 3600000),
            Tuple.Create(180, "62", "hours", 223200000) };
        foreach (var c in cases)
        {
            bar.Value = c.Item1;
            // Setting Value raises ValueChanged, not Scroll, so Scroll is raised here as a drag to
            // that position would raise it.
            Raise(bar, "OnScroll", new ScrollEventArgs(ScrollEventType.ThumbPosition, c.Item1));
            Assert.Equal(c.Item2, Find<TextBox>(email, "tbx_TimeInterval").Text);
            Assert.Equal(c.Item3, Find<TextBox>(email, "textBox_S_M_H").Text);
            Assert.Equal(c.Item4, Timer(email, "timer1by1Email").Interval);
            Assert.Equal(c.Item4, Timer(email, "timerAlarmEmail").Interval);
            // Both mail timers and the label receive the same millisecond count.
            Assert.Equal(c.Item4.ToString(), Find<Label>(email, "label_timer1by1emailInterval").Text);
        }
    }

    [Fact]
    public void EnableBoxOpensTheModesAndUncheckingClearsThem()
    {
        Settings.Default.Email_enableFlag = false;
        Start();
        var enable = Find<CheckBox>(email, "checkBox_Emailenable");
        Assert.False(Find<GroupBox>(email, "groupBox1").Enabled);
        foreach (string mode in new[] { "checkBox_1by1", "checkBox_AlarmSend" })
        {
            // Unchecking the master box disables the group and clears whichever mode was checked.
            enable.Checked = true;
            Assert.True(Find<GroupBox>(email, "groupBox1").Enabled);
            Find<CheckBox>(email, mode).Checked = true;
            enable.Checked = false;
            Assert.False(Find<GroupBox>(email, "groupBox1").Enabled);
            Assert.False(Find<CheckBox>(email, mode).Checked);
        }
        Assert.False(Timer(email, "timer1by1Email").Enabled);
        Assert.False(Timer(email, "timerAlarmEmail").Enabled);
    }

    [Fact]
    public void IntervalTickMailsTheReadingsToBothRecipients()
    {
        Settings.Default.Email_1by1Flag = true;
        Start();
        Reading("1 24.5 18.0");
        // Removes earlier mail so that Single below sees only this send.
        foreach (string old in Mails()) File.Delete(old);
        Tick(email, "timer1by1Email");
        // The interval tick resets the countdown to the 60-second interval, and each timer_1s tick
        // lowers it by one.
        Assert.Equal("60", Find<Label>(email, "label_Remain").Text);
        Tick(email, "timer_1s");
        Assert.Equal("59", Find<Label>(email, "label_Remain").Text);
        // The counter changes only after queued messages run, so the test pumps until the send
        // shows up.
        PumpUntil(() => Counter() == "1/1");
        Assert.Equal("1/1", Counter());
        string mail = File.ReadAllText(Mails().Single());
        // One message goes to both recipients, with the sender name in the subject and both
        // readings shown to two decimals.
        Assert.Contains("a@example.com, b@example.com", mail);
        Assert.Contains("Subject: TEMPer2 Lab", mail);
        Assert.Contains("InnerTemp:\t24.50", mail);
        Assert.Contains("Outer Temp:\t18.00", mail);
    }

    [Fact]
    public void AlarmSendsWhileAnAlarmHolds()
    {
        Settings.Default.Email_AlarmFlag = true;
        Start();
        var msg = Find<Label>(email, "label_MSG");
        // With the defaults 30 and 28, a reading of 31 raises an alarm and sends mail, 29 still
        // sends, 25 ends the alarm and sends nothing, and the one-sensor 31 raises the alarm
        // again.
        string[] readings = { "1 31 20", "1 29 20", "1 25 20", "2 31" };
        string[] counts = { "1/1", "2/2", "2/2", "3/3" };
        foreach (var i in Enumerable.Range(0, 4))
        {
            Reading(readings[i]);
            Tick(email, "timerAlarmEmail");
            Assert.Equal(i == 2 ? "not give an alarm..." : "give an alarm...", msg.Text);
            // Where no mail is expected, the test waits only one second before checking that the
            // counter has not moved.
            PumpUntil(() => Counter() == counts[i], i == 2 ? 1 : 30);
            Assert.Equal(counts[i], Counter());
        }
    }

    [Fact]
    public void FailedSendIsCountedAndEmptyFieldStopsEveryMode()
    {
        // The wrong password makes the send fail, so it counts as an attempt without success.
        Settings.Default.fromemailpassword = "wrong";
        Settings.Default.Email_1by1Flag = true;
        Start();
        Reading("2 25.0");
        Tick(email, "timer1by1Email");
        PumpUntil(() => Counter() == "0/1");
        Assert.Equal("0/1", Counter());
        // An invalid second address also ends as a failed attempt instead of stopping the mode.
        Find<TextBox>(email, "tbx_receviceEmailName2").Text = "bob";
        Tick(email, "timer1by1Email");
        PumpUntil(() => Counter() == "0/2");
        Assert.Equal("0/2", Counter());

        // An empty required field is caught before sending: the tick logs an error, unchecks the
        // mode and master boxes, and stops both timers.
        Find<TextBox>(email, "tbx_sendEMailPassword").Text = "";
        Tick(email, "timer1by1Email");
        Assert.Contains("email error..", main.richTextBox_log.Text);
        Assert.False(Find<CheckBox>(email, "checkBox_1by1").Checked || Find<CheckBox>(email, "checkBox_Emailenable").Checked);
        Assert.False(Timer(email, "timer1by1Email").Enabled || Timer(email, "timerAlarmEmail").Enabled);
    }

    [Fact]
    public void ClosingHidesTheEmailWindowAndTheMainWindowKeepsTheAccount()
    {
        Settings.Default.Email_1by1Flag = true;
        Start();
        // Closing the email window only hides it; its interval timer keeps running, and the main
        // window's button shows it again.
        email.Close();
        Assert.False(email.Visible || email.IsDisposed);
        Assert.True(Timer(email, "timer1by1Email").Enabled);
        Find<Button>(main, "btn_email").PerformClick();
        Assert.True(email.Visible);

        // An unsaved edit in the email window is stored when the main window closes.
        Find<TextBox>(email, "tbx_sendEMailName").Text = "other";
        main.Close();
        Settings.Default.Reload();
        Assert.Equal("other", Settings.Default.fromemail);
    }
}
