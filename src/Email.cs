/*
 * Provides a settings window that emails temperature readings over SMTP, either on a fixed
 * interval or when readings cross alarm thresholds. Account, recipient and host values are loaded
 * from and saved to application settings, and a slider sets one interval that both send timers
 * share. Each send-timer tick first validates the inputs through checkEmailInputInfo, which
 * switches the timers and mode checkboxes off on failure, then starts a background thread running
 * SendMail. SendMail builds the body from labels on the linked TEMPer2 form, counts success or
 * failure atomically and marshals the count display back to the UI thread. A one-second timer
 * counts a progress bar down to the next send.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net.Mail;
using System.Net;
using TEMPerV21.ClassModle;
using TEMPerV21.Properties;
using System.Net.NetworkInformation;
using System.Threading;

namespace TEMPerV21
{
    public class Email : Form
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Must be assigned before the form loads or any timer ticks: validation logs to its
        /// richTextBox_log, and the subject, body and alarm checks read its type, temp and labels.
        /// </summary>
        public TEMPer2 temper = null;
        private RDingHelp helps = new RDingHelp();
        private Label lb_allmail;
        private GroupBox groupBox4;
        private TextBox textBox5;
        private TextBox textBox4;
        private ComboBox comboBox_emailType;
        private Label label24;
        private Label label12;
        private Label label23;
        private Label label5;
        private Label label22;
        private Label label10;
        private Label label19;
        private TextBox tbx_say;
        private TextBox tBx_sendName;
        private Label label16;
        private TextBox tbx_recvName2;
        private TextBox tbx_receviceEmailName2;
        private TextBox tbx_recvName;
        private TextBox tbx_receviceEmailName;
        private TextBox tbx_sendEMailPassword;
        private Label label15;
        private Label label11;
        private TextBox tbx_sendEMailName;
        private Button btn_applyemail;
        private System.Windows.Forms.Timer timer1by1Email;
        private GroupBox groupBox1;
        private CheckBox checkBox_1by1;
        private CheckBox checkBox_AlarmSend;
        private GroupBox groupBox2;
        private CheckBox checkBox_Emailenable;
        private GroupBox groupBox3;
        private GroupBox groupBox5;
        private HScrollBar hScrollBar_EmailInterval;
        private TextBox tbx_TimeInterval;
        private TextBox textBox_S_M_H;
        private System.Windows.Forms.Timer timerAlarmEmail;
        private ProgressBar progressBar_emailRemain;
        private GroupBox groupBox6;
        private Label label_Remain;
        private System.Windows.Forms.Timer timer_1s;
        private Label label_timer1by1emailInterval;
        private Label label_MSG;
        private Label label1;
        private Label label2;

        /// <summary>
        /// Shared by every send thread and read back on the UI thread for the successes/total
        /// label; never reset while the form lives.
        /// </summary>
        private int sentCount = 0; //成功个数
        private int failedCount = 0; //失败个数
        /// <summary>
        /// A null flag means no reading has been judged yet, so the first alarm tick compares
        /// against the plain threshold with no hysteresis band; afterwards the previous value
        /// decides inside the band.
        /// </summary>
        public bool? HIsAlarmInside = null;   //内置高温报警
        public bool? LIsAlarmInside = null;   //内置低温报警
        public bool? HIsAlarmOuter = null;    //外置高温报警
        public bool? LIsAlarmOuter = null;    //外置低温报警
        /// <summary>
        /// Holds only the most recently started send thread; earlier threads keep running on their
        /// own as background threads.
        /// </summary>
        Thread ThreadEmail = null;  //发邮件线程

        public Email()
        {
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the designer container, which owns the three timers, before the base form
        /// cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout, text and positions come from the form's localized resources. The two send timers
        /// keep the default Timer interval until hScrollBar2EmailTimerInterval sets them; timer_1s
        /// is fixed at one second.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Email));
            this.lb_allmail = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label_timer1by1emailInterval = new System.Windows.Forms.Label();
            this.textBox_S_M_H = new System.Windows.Forms.TextBox();
            this.hScrollBar_EmailInterval = new System.Windows.Forms.HScrollBar();
            this.tbx_TimeInterval = new System.Windows.Forms.TextBox();
            this.textBox5 = new System.Windows.Forms.TextBox();
            this.textBox4 = new System.Windows.Forms.TextBox();
            this.comboBox_emailType = new System.Windows.Forms.ComboBox();
            this.label23 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.tbx_say = new System.Windows.Forms.TextBox();
            this.tBx_sendName = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.tbx_sendEMailPassword = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.tbx_sendEMailName = new System.Windows.Forms.TextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.tbx_recvName2 = new System.Windows.Forms.TextBox();
            this.tbx_receviceEmailName2 = new System.Windows.Forms.TextBox();
            this.tbx_recvName = new System.Windows.Forms.TextBox();
            this.tbx_receviceEmailName = new System.Windows.Forms.TextBox();
            this.btn_applyemail = new System.Windows.Forms.Button();
            this.timer1by1Email = new System.Windows.Forms.Timer(this.components);
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBox_1by1 = new System.Windows.Forms.CheckBox();
            this.checkBox_AlarmSend = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBox_Emailenable = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.timerAlarmEmail = new System.Windows.Forms.Timer(this.components);
            this.progressBar_emailRemain = new System.Windows.Forms.ProgressBar();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label_Remain = new System.Windows.Forms.Label();
            this.timer_1s = new System.Windows.Forms.Timer(this.components);
            this.label_MSG = new System.Windows.Forms.Label();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.SuspendLayout();
            // 
            // lb_allmail
            // 
            resources.ApplyResources(this.lb_allmail, "lb_allmail");
            this.lb_allmail.ForeColor = System.Drawing.Color.Red;
            this.lb_allmail.Name = "lb_allmail";
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.groupBox5);
            this.groupBox4.Controls.Add(this.textBox5);
            this.groupBox4.Controls.Add(this.textBox4);
            this.groupBox4.Controls.Add(this.comboBox_emailType);
            this.groupBox4.Controls.Add(this.label23);
            this.groupBox4.Controls.Add(this.label5);
            this.groupBox4.Controls.Add(this.label22);
            this.groupBox4.Controls.Add(this.tbx_say);
            this.groupBox4.Controls.Add(this.tBx_sendName);
            this.groupBox4.Controls.Add(this.label16);
            this.groupBox4.Controls.Add(this.tbx_sendEMailPassword);
            this.groupBox4.Controls.Add(this.label15);
            this.groupBox4.Controls.Add(this.label11);
            this.groupBox4.Controls.Add(this.tbx_sendEMailName);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // groupBox5
            // 
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Controls.Add(this.label1);
            this.groupBox5.Controls.Add(this.label_timer1by1emailInterval);
            this.groupBox5.Controls.Add(this.textBox_S_M_H);
            this.groupBox5.Controls.Add(this.hScrollBar_EmailInterval);
            this.groupBox5.Controls.Add(this.tbx_TimeInterval);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label_timer1by1emailInterval
            // 
            resources.ApplyResources(this.label_timer1by1emailInterval, "label_timer1by1emailInterval");
            this.label_timer1by1emailInterval.Name = "label_timer1by1emailInterval";
            // 
            // textBox_S_M_H
            // 
            resources.ApplyResources(this.textBox_S_M_H, "textBox_S_M_H");
            this.textBox_S_M_H.Name = "textBox_S_M_H";
            this.textBox_S_M_H.ReadOnly = true;
            this.textBox_S_M_H.TextChanged += new System.EventHandler(this.textBox_S_M_H_TextChanged);
            // 
            // hScrollBar_EmailInterval
            // 
            resources.ApplyResources(this.hScrollBar_EmailInterval, "hScrollBar_EmailInterval");
            this.hScrollBar_EmailInterval.Maximum = 180;
            this.hScrollBar_EmailInterval.Minimum = 1;
            this.hScrollBar_EmailInterval.Name = "hScrollBar_EmailInterval";
            this.hScrollBar_EmailInterval.Value = 1;
            this.hScrollBar_EmailInterval.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar_EmailInterval_Scroll);
            // 
            // tbx_TimeInterval
            // 
            resources.ApplyResources(this.tbx_TimeInterval, "tbx_TimeInterval");
            this.tbx_TimeInterval.Name = "tbx_TimeInterval";
            this.tbx_TimeInterval.ReadOnly = true;
            // 
            // textBox5
            // 
            resources.ApplyResources(this.textBox5, "textBox5");
            this.textBox5.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox5.Name = "textBox5";
            // 
            // textBox4
            // 
            resources.ApplyResources(this.textBox4, "textBox4");
            this.textBox4.Name = "textBox4";
            // 
            // comboBox_emailType
            // 
            resources.ApplyResources(this.comboBox_emailType, "comboBox_emailType");
            this.comboBox_emailType.FormattingEnabled = true;
            this.comboBox_emailType.Items.AddRange(new object[] {
            resources.GetString("comboBox_emailType.Items"),
            resources.GetString("comboBox_emailType.Items1"),
            resources.GetString("comboBox_emailType.Items2"),
            resources.GetString("comboBox_emailType.Items3"),
            resources.GetString("comboBox_emailType.Items4")});
            this.comboBox_emailType.Name = "comboBox_emailType";
            this.comboBox_emailType.SelectedIndexChanged += new System.EventHandler(this.comboBox_emailType_SelectedIndexChanged);
            // 
            // label23
            // 
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label22
            // 
            resources.ApplyResources(this.label22, "label22");
            this.label22.Name = "label22";
            // 
            // tbx_say
            // 
            resources.ApplyResources(this.tbx_say, "tbx_say");
            this.tbx_say.Name = "tbx_say";
            // 
            // tBx_sendName
            // 
            resources.ApplyResources(this.tBx_sendName, "tBx_sendName");
            this.tBx_sendName.Name = "tBx_sendName";
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // tbx_sendEMailPassword
            // 
            resources.ApplyResources(this.tbx_sendEMailPassword, "tbx_sendEMailPassword");
            this.tbx_sendEMailPassword.Name = "tbx_sendEMailPassword";
            this.tbx_sendEMailPassword.UseSystemPasswordChar = true;
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // tbx_sendEMailName
            // 
            resources.ApplyResources(this.tbx_sendEMailName, "tbx_sendEMailName");
            this.tbx_sendEMailName.Name = "tbx_sendEMailName";
            // 
            // label24
            // 
            resources.ApplyResources(this.label24, "label24");
            this.label24.Name = "label24";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // tbx_recvName2
            // 
            resources.ApplyResources(this.tbx_recvName2, "tbx_recvName2");
            this.tbx_recvName2.Name = "tbx_recvName2";
            // 
            // tbx_receviceEmailName2
            // 
            resources.ApplyResources(this.tbx_receviceEmailName2, "tbx_receviceEmailName2");
            this.tbx_receviceEmailName2.Name = "tbx_receviceEmailName2";
            // 
            // tbx_recvName
            // 
            resources.ApplyResources(this.tbx_recvName, "tbx_recvName");
            this.tbx_recvName.Name = "tbx_recvName";
            // 
            // tbx_receviceEmailName
            // 
            resources.ApplyResources(this.tbx_receviceEmailName, "tbx_receviceEmailName");
            this.tbx_receviceEmailName.Name = "tbx_receviceEmailName";
            // 
            // btn_applyemail
            // 
            resources.ApplyResources(this.btn_applyemail, "btn_applyemail");
            this.btn_applyemail.Name = "btn_applyemail";
            this.btn_applyemail.UseVisualStyleBackColor = true;
            this.btn_applyemail.Click += new System.EventHandler(this.btn_applyemail_Click);
            // 
            // timer1by1Email
            // 
            this.timer1by1Email.Tick += new System.EventHandler(this.timer1by1Email_Tick);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.checkBox_1by1);
            this.groupBox1.Controls.Add(this.checkBox_AlarmSend);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // checkBox_1by1
            // 
            resources.ApplyResources(this.checkBox_1by1, "checkBox_1by1");
            this.checkBox_1by1.Name = "checkBox_1by1";
            this.checkBox_1by1.UseVisualStyleBackColor = true;
            this.checkBox_1by1.CheckedChanged += new System.EventHandler(this.checkBox_1by1_CheckedChanged);
            // 
            // checkBox_AlarmSend
            // 
            resources.ApplyResources(this.checkBox_AlarmSend, "checkBox_AlarmSend");
            this.checkBox_AlarmSend.Name = "checkBox_AlarmSend";
            this.checkBox_AlarmSend.UseVisualStyleBackColor = true;
            this.checkBox_AlarmSend.CheckedChanged += new System.EventHandler(this.checkBox_AlarmSend_CheckedChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Controls.Add(this.tbx_receviceEmailName);
            this.groupBox2.Controls.Add(this.label19);
            this.groupBox2.Controls.Add(this.label24);
            this.groupBox2.Controls.Add(this.tbx_recvName);
            this.groupBox2.Controls.Add(this.tbx_receviceEmailName2);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.tbx_recvName2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // checkBox_Emailenable
            // 
            resources.ApplyResources(this.checkBox_Emailenable, "checkBox_Emailenable");
            this.checkBox_Emailenable.Name = "checkBox_Emailenable";
            this.checkBox_Emailenable.UseVisualStyleBackColor = true;
            this.checkBox_Emailenable.CheckedChanged += new System.EventHandler(this.checkBox_Emailenable_CheckedChanged);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.lb_allmail);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // timerAlarmEmail
            // 
            this.timerAlarmEmail.Tick += new System.EventHandler(this.timerAlarmEmail_Tick);
            // 
            // progressBar_emailRemain
            // 
            resources.ApplyResources(this.progressBar_emailRemain, "progressBar_emailRemain");
            this.progressBar_emailRemain.Maximum = 0;
            this.progressBar_emailRemain.Name = "progressBar_emailRemain";
            // 
            // groupBox6
            // 
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Controls.Add(this.label2);
            this.groupBox6.Controls.Add(this.label_Remain);
            this.groupBox6.Controls.Add(this.progressBar_emailRemain);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label_Remain
            // 
            resources.ApplyResources(this.label_Remain, "label_Remain");
            this.label_Remain.Name = "label_Remain";
            // 
            // timer_1s
            // 
            this.timer_1s.Interval = 1000;
            this.timer_1s.Tick += new System.EventHandler(this.timer_1s_Tick);
            // 
            // label_MSG
            // 
            resources.ApplyResources(this.label_MSG, "label_MSG");
            this.label_MSG.Name = "label_MSG";
            // 
            // Email
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label_MSG);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.checkBox_Emailenable);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.btn_applyemail);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Email";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Email_FormClosing);
            this.Load += new System.EventHandler(this.Email_Load);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Runs on the UI thread, reached from SendMail through Invoke and the ChangeText delegate.
        /// </summary>
        public void lblText(Label lbltext, Int32 sentCount, Int32 failedCount)
        {
            // Shows successes over total attempts: sentCount = 3 and failedCount = 2 display as
            // "3/5". The parameters hide the fields of the same name.
            lbltext.Text = System.Convert.ToString(sentCount) + "/" + System.Convert.ToString(sentCount + failedCount);
        }

        // 发送邮件
        public void SendMail()
        {
            MailMessage message = new MailMessage();
            SmtpClient client = new SmtpClient();
            // The sender address is assembled from the account name and the domain box, for
            // example "user" + "@" + "gmail.com". An empty part yields an address that MailAddress
            // may reject; that throws inside the try and is counted as a failure.
            string fromAddress = tbx_sendEMailName.Text.Trim() + "@" + textBox5.Text.Trim();//发送人邮箱
            // The password is read from the box as typed, not from settings, so unsaved edits
            // still take effect on the next send.
            string password = tbx_sendEMailPassword.Text.Trim();//用于smtp登录的用户名密码 
            string firstAddress = tbx_receviceEmailName.Text.Trim();//接收人邮箱账号 
            string SecondAddress = tbx_receviceEmailName2.Text.Trim();

            try
            {
                // 发件人地址
                message.From = new MailAddress(fromAddress);

                // The first recipient is required; only the second one is optional. An empty first
                // address throws and is counted as a failure.
                message.To.Add(firstAddress);

                // 是否添加了第二个邮箱
                if (SecondAddress != null && SecondAddress != "")
                {
                    message.To.Add(SecondAddress);
                }

                // 邮件的标题
                string subject = "";

                // The subject prefix depends only on the device type, and the sender name comes
                // from saved settings rather than the text box.
                if (temper.type == 2)
                    subject = "TEMPer " + Settings.Default.sendName;
                else
                    subject = "TEMPer2 " + Settings.Default.sendName;

                message.Subject = subject;
                // The body is read from the TEMPer2 labels at send time, so it reflects whatever
                // the UI last displayed.
                message.Body = sendMessageToEmail();   // 邮件内容
                // The host comes from saved settings, while the sender address comes from the text
                // boxes, so a changed host takes effect only after Apply saves it.
                client.Host = Settings.Default.popsmtp;

                // Gmail needs port 587 with SSL. Every host except mail.obtafen.com gets SSL on the
                // default port.
                if (client.Host == "smtp.gmail.com")
                {
                    client.Port = 587;
                    client.EnableSsl = true;
                }
                else if (client.Host != "mail.obtafen.com")
                {
                    client.EnableSsl = true;
                }

                // The explicit login is what is sent; the full address is used as the login name.
                client.Credentials = new System.Net.NetworkCredential(fromAddress, password);//fromAddress作为邮件头显示的address

                client.Send(message);

                // The sentCount/failedCount counters are changed from send threads that can run at
                // the same time, so they are incremented atomically; the label shows them as
                // successes/total, e.g. 3/5.
                Interlocked.Increment(ref sentCount);   // 发送成功＋1
            }
            catch (SmtpException)
            {
                Interlocked.Increment(ref failedCount);   // 发送失败＋1
            }
            catch (Exception)
            {
                Interlocked.Increment(ref failedCount);
            }
            finally
            {
                client.Dispose();
                message.Dispose();
                // 显示发送成功个数的文本框
                ChangeText change = new ChangeText(lblText);
                // Invoke blocks this send thread until the UI thread has updated the label; the
                // counts passed are the values at this moment, so a concurrent send may already
                // have moved them.
                this.Invoke(change, new object[] { this.lb_allmail, sentCount, failedCount });
            }
        }

        // 邮件内容
        public string sendMessageToEmail()
        {
            // Types other than 1, 2 and 3 leave the body empty. Type 2 lists one set of readings;
            // types 1 and 3 list the inner readings followed by the outer ones, with no trailing
            // newline after the last value.
            string MESSAGE = "";
            if (temper.type == 2)
                MESSAGE = tbx_say.Text + ":  \n"
                    + TEMPer2.vsensor.Time + "\n"
                    + "Temp:\t" + temper.lb_currentTemper.Text+ "\n"
                    + "Max:\t" + temper.lb_maxTemper.Text + "\n"
                    + "Min:\t" + temper.lb_minTemper.Text + "\n"
                    + "Avg:\t" + temper.lb_avgTemper.Text + "\n";

            else if (temper.type == 1 || temper.type == 3)
                MESSAGE = tbx_say.Text + ":  \n"
                    + TEMPer2.vsensor.Time + "\n"
                    + "InnerTemp:\t" + temper.lb_currentTemper.Text + "\n"
                    + "Max:\t" + temper.lb_maxTemper.Text + "\n"
                    + "Min:\t" + temper.lb_minTemper.Text + "\n"
                    + "Avg:\t" + temper.lb_avgTemper.Text + "\n"
                    + "Outer Temp:\t" + temper.lbltemp.Text + "\n"
                    + "Max:\t" + temper.lblmaxtemp.Text + "\n"
                    + "Min:\t" + temper.lblmintemp.Text + "\n"
                    + "Avg:\t" + temper.lblavgtemp.Text;

            return MESSAGE;
        }

        // 保存发送邮件设置
        private void btn_applyemail_Click(object sender, EventArgs e)
        {
            // Validation has side effects: on failure it unchecks every mode checkbox and stops
            // all timers before this method shows its failure message, and nothing is saved.
            bool _email = checkEmailInputInfo();
            if (_email)
            {
                Settings.Default.fromemail = tbx_sendEMailName.Text.Trim();
                Settings.Default.fromemailpassword = tbx_sendEMailPassword.Text.Trim();
                Settings.Default.toemail2 = tbx_receviceEmailName2.Text.Trim();
                Settings.Default.toemail = tbx_receviceEmailName.Text.Trim();
                Settings.Default.mailpop3smtp = textBox5.Text.Trim();
                Settings.Default.receiverName = tbx_recvName.Text.Trim();
                Settings.Default.receiverName2 = tbx_recvName2.Text.Trim();
                Settings.Default.sendName = tBx_sendName.Text.Trim();
                Settings.Default.popsmtp = textBox4.Text.Trim();

                // The mode checkboxes are stored as they are now; Email_Load reads them back and
                // restarts the matching timers when the inputs validate.
                Settings.Default.Email_1by1Flag = checkBox_1by1.Checked;  //一旦保存当前设置邮箱保存状态，开机自动启动邮箱
                Settings.Default.Email_AlarmFlag = checkBox_AlarmSend.Checked;  //一旦保存当前设置报警保存状态，开机自动启动报警
                Settings.Default.Email_enableFlag = checkBox_Emailenable.Checked;  //一旦保存当前设置报警保存状态，开机自动启动报警
                Settings.Default.Email_hScrollBar = hScrollBar_EmailInterval.Value;

                // Persists the settings; before this call the values above live only in memory.
                Settings.Default.Save();

                // utils equal to 1 selects English messages; any other value shows the Chinese
                // ones.
                if(Properties.Settings.Default.utils==1)
                    MessageBox.Show("Save successfully!");
                else
                    MessageBox.Show("保存成功！");
            }
            else
            {
                if (Properties.Settings.Default.utils == 1)
                    MessageBox.Show("Failed to save the settings are incorrect!");
                else
                    MessageBox.Show("保存失败，设置有误！");
            }
        }

        // 初始化邮箱信息
        public void initemail()
        {
            // Fills the input boxes from saved settings only; the mode checkboxes and interval are
            // restored separately in Email_Load.
            tbx_sendEMailName.Text = Properties.Settings.Default.fromemail;
            tbx_sendEMailPassword.Text = Properties.Settings.Default.fromemailpassword;
            tbx_receviceEmailName.Text = Properties.Settings.Default.toemail;
            tbx_receviceEmailName2.Text = Properties.Settings.Default.toemail2;
            textBox5.Text = Properties.Settings.Default.mailpop3smtp;
            tbx_recvName.Text = Properties.Settings.Default.receiverName;
            tbx_recvName2.Text = Properties.Settings.Default.receiverName2;
            textBox4.Text = Properties.Settings.Default.popsmtp;
            tBx_sendName.Text = Properties.Settings.Default.sendName;
        }

        // 开始间隔报警
        private void checkBox_startEMail_CheckedChanged(object sender, EventArgs e)
        {
            if (checkEmailInputInfo())
            {
                GlobalV.EmailFlag.EmailAlarmSentFlag = true;
            }
            else
            {
                GlobalV.EmailFlag.EmailAlarmSentFlag = true;
            }
        }

        // 每间隔timereport时间发送一次邮件通知当前温度
        private void checkBox_TimeInterval_CheckedChanged(object sender, EventArgs e)
        {
            if (checkEmailInputInfo())  //检查当前软件能否正确发送邮件
            {
                GlobalV.EmailFlag.EmailIntervalSendFlag = true;
            }
            else
            {
                GlobalV.EmailFlag.EmailIntervalSendFlag = true;
            }
        }

        // 根据选择邮箱列表自动添加邮箱名和邮箱地址
        private void comboBox_emailType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each preset writes both the SMTP host and the domain appended to the sender account;
            // an index outside 0 to 4 leaves both boxes unchanged.
            switch (comboBox_emailType.SelectedIndex)
            {
                case 0:
                    textBox4.Text = "smtp.live.com";
                    textBox5.Text ="live.cn";
                    break;
                case 1:
                    textBox4.Text = "smtp.live.com";
                    textBox5.Text = "msn.com";
                    break;
                case 2:
                    textBox4.Text = "smtp.gmail.com";
                    textBox5.Text = "gmail.com";
                    break;
                case 3:
                    textBox4.Text = "mail.obtafen.com";
                    textBox5.Text = "obtafen.com";
                    break;
                case 4:
                    textBox4.Text = "smtp.163.com";
                    textBox5.Text = "163.com";
                    break;
            }
        }

        // 邮箱界面加载
        private void Email_Load(object sender, EventArgs e)
        {
            initemail();
            tbx_sendEMailName.Text = Properties.Settings.Default.fromemail;
            tbx_sendEMailPassword.Text = Properties.Settings.Default.fromemailpassword;
            tbx_receviceEmailName.Text = Properties.Settings.Default.toemail;
            tbx_receviceEmailName2.Text = Properties.Settings.Default.toemail2;
            textBox5.Text = Properties.Settings.Default.mailpop3smtp;
            tbx_recvName.Text = Properties.Settings.Default.receiverName;
            tbx_recvName2.Text = Properties.Settings.Default.receiverName2;
            textBox4.Text = Properties.Settings.Default.popsmtp;
            tBx_sendName.Text = Properties.Settings.Default.sendName;

            // The saved value must lie in the slider range 1 to 180, or assigning it throws.
            hScrollBar_EmailInterval.Value = Properties.Settings.Default.Email_hScrollBar;
            // Timer intervals are set before the checkboxes are restored, because checking a box
            // starts its timer through its CheckedChanged handler.
            hScrollBar2EmailTimerInterval();
            // Setting Checked fires the handlers: enabling toggles groupBox1, and restoring the
            // two mode boxes starts their timers and the countdown.
            checkBox_Emailenable.Checked = Properties.Settings.Default.Email_enableFlag;

            checkBox_1by1.Checked = Properties.Settings.Default.Email_1by1Flag;
            checkBox_AlarmSend.Checked = Properties.Settings.Default.Email_AlarmFlag;

            hScrollBar_EmailInterval.Value = Properties.Settings.Default.Email_hScrollBar;

            // Maximum is set before Value because a ProgressBar rejects a Value above its Maximum.
            progressBar_emailRemain.Maximum = timerAlarmEmail.Interval / 1000;
            progressBar_emailRemain.Value = timerAlarmEmail.Interval / 1000;
            label_Remain.Text = System.Convert.ToString(Properties.Settings.Default.Email_hScrollBar);
            //检查当前软件能否正确发送邮件
            bool _email = checkEmailInputInfo();
            if (_email)
            {
                //是否选择了开机自动启动发送邮件
                if (Settings.Default.Email_AlarmFlag)
                {
                    //开始警报
                    checkBox_AlarmSend.Checked = true;
                    timerAlarmEmail.Enabled = true;
                }
                else
                {
                    timerAlarmEmail.Enabled = false;
                }
                if (Settings.Default.Email_1by1Flag)
                {
                    timer1by1Email.Enabled = true;
                    checkBox_1by1.Checked = true;
                }
                else
                {
                    timer1by1Email.Enabled = false;
                }
            }
            else
            {
                // When the saved inputs are incomplete, every mode is forced off regardless of the
                // saved flags.
                timer1by1Email.Enabled = false;
                timerAlarmEmail.Enabled = false;
                checkBox_1by1.Checked = false;
                checkBox_AlarmSend.Checked = false;
                checkBox_Emailenable.Checked = false;
            }
        }

        /// <summary>
        /// Copies only the sender account and domain into settings and does not call Save, so they
        /// persist only if something later saves the settings.
        /// </summary>
        public void SaveEmailInfo()
        {
            Settings.Default.fromemail = tbx_sendEMailName.Text;
            Settings.Default.mailpop3smtp = textBox5.Text;
        }

        // 一对一发送邮件 天
        private void checkBox_1by1_CheckedChanged(object sender, EventArgs e)
        {
            // The two modes exclude each other: checking this box disables the alarm checkbox
            // until it is unchecked again.
            if (checkBox_1by1.Checked)
            {
                checkBox_AlarmSend.Enabled = false;
                timer1by1Email.Enabled = true;
                timer_1s.Enabled = true;
                // Resets the countdown to the full interval in seconds, e.g. a 5-minute interval
                // of 300000 ms gives 300.
                progressBar_emailRemain.Maximum = timer1by1Email.Interval / 1000;
                label_Remain.Text = System.Convert.ToString(timer1by1Email.Interval / 1000);
                progressBar_emailRemain.Value = timer1by1Email.Interval / 1000;
            }
            else
            {
                checkBox_AlarmSend.Enabled = true;
                timer1by1Email.Stop();
                timer1by1Email.Enabled = false;
                progressBar_emailRemain.Value = 0;
            }
        }

        /// <summary>
        /// Cancelling the close keeps this instance and its timers alive, so scheduled and alarm
        /// emails continue while the window is hidden.
        /// </summary>
        private void Email_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.Hide();
            e.Cancel = true;
        }

        // 是否设置了完整的邮箱信息
        private bool checkEmailInputInfo()
        {
            // Called on every timer tick, so a valid setup appends a log line to the main form
            // each time a send timer fires.
            try
            {
                // All five fields must be non-empty. When they are, but the recipient fails the
                // validAtSym check, control falls through to the final return false.
                if (tbx_sendEMailName.Text != "" && textBox4.Text != "" && tbx_receviceEmailName.Text != "" &&
                    tbx_sendEMailPassword.Text != "" && textBox5.Text != "")     //判断邮箱信息是否符合要求
                {
                    if (helps.validAtSym(tbx_receviceEmailName.Text.Trim()))   //收件人邮箱格式判断
                    {
                        label_MSG.Text = "email running...";
                        this.temper.richTextBox_log.AppendText("email running.. \n");
                        return true;
                    }
                }
                else
                {
                    if (Properties.Settings.Default.utils == 0)
                        this.temper.richTextBox_log.AppendText("Email地址错误.. ");
                    else
                    {
                        this.temper.richTextBox_log.AppendText("email error.. \n");
                        label_MSG.Text = "Email error ^_^ ";
                    }
                    // Stopping the timers and unchecking the boxes here also runs their
                    // CheckedChanged handlers, which re-enable the mode checkboxes and zero the
                    // progress bar.
                    this.timer_1s.Enabled = false;
                    this.timer1by1Email.Enabled = false;
                    this.timerAlarmEmail.Enabled = false;
                    checkBox_1by1.Checked = false;
                    checkBox_AlarmSend.Checked = false;
                    checkBox_Emailenable.Checked = false;
                    return false;
                }
            }
            catch (ThreadStateException)
            {
                return false;
            }
            return false;
        }

        private void tbx_TimeInterval_MaskInputRejected(object sender, MaskInputRejectedEventArgs e)
        {
        }

        private void checkBox_Emailenable_CheckedChanged(object sender, EventArgs e)
        {
            // groupBox1 holds both mode checkboxes, so disabling it stops the user from choosing a
            // mode; checked modes are also cleared, which stops their timers through their
            // handlers.
            if (checkBox_Emailenable.Checked)
            {
                groupBox1.Enabled = true;
            }
            else
            {
                groupBox1.Enabled = false;
                if (checkBox_1by1.Checked)
                {
                    checkBox_1by1.Checked = false;
                }
                if (checkBox_AlarmSend.Checked)
                {
                    checkBox_AlarmSend.Checked = false;
                }
            }
        }

        private void hScrollBar_EmailInterval_Scroll(object sender, ScrollEventArgs e)
        {
            hScrollBar2EmailTimerInterval();
        }

        // 当间隔时长滚动时触发
        private void hScrollBar2EmailTimerInterval()
        {
            // Maps the slider to one shared interval in three bands. Values 1 to 59 are seconds
            // (59 gives 59000 ms); 60 to 118 are minutes counted from 1 (60 gives 60000 ms, 118
            // gives 59 minutes); 119 to 180 are hours counted from 1 (180 gives 62 hours,
            // 223200000 ms, which still fits in an int).
            if (hScrollBar_EmailInterval.Value < 60)
            {
                tbx_TimeInterval.Text = System.Convert.ToString(hScrollBar_EmailInterval.Value);
                textBox_S_M_H.Text = "seconds";

                // Both send timers always get the same interval, so switching modes keeps the
                // chosen period.
                timer1by1Email.Interval = hScrollBar_EmailInterval.Value *1000;
                timerAlarmEmail.Interval = hScrollBar_EmailInterval.Value * 1000;
                // The label shows the raw interval in milliseconds, not the unit shown in the text
                // boxes.
                label_timer1by1emailInterval.Text = System.Convert.ToString(timer1by1Email.Interval);
            }
            if (hScrollBar_EmailInterval.Value >= 60 && hScrollBar_EmailInterval.Value < 119)
            {
                tbx_TimeInterval.Text = System.Convert.ToString(hScrollBar_EmailInterval.Value - 60 + 1);
                textBox_S_M_H.Text = "minuts";

                timer1by1Email.Interval = (hScrollBar_EmailInterval.Value - 60 + 1) * 1000 * 60;
                timerAlarmEmail.Interval = (hScrollBar_EmailInterval.Value - 60 + 1) * 1000 * 60;
                label_timer1by1emailInterval.Text = System.Convert.ToString(timer1by1Email.Interval);
            }
            if (hScrollBar_EmailInterval.Value >= 119 && hScrollBar_EmailInterval.Value <= 180)
            {
                tbx_TimeInterval.Text = System.Convert.ToString(hScrollBar_EmailInterval.Value - 119 + 1);
                textBox_S_M_H.Text = "hours";
                timer1by1Email.Interval = (hScrollBar_EmailInterval.Value - 119 + 1) * 3600 * 1000;
                timerAlarmEmail.Interval = (hScrollBar_EmailInterval.Value - 119 + 1) * 3600 * 1000;
                label_timer1by1emailInterval.Text = System.Convert.ToString(timer1by1Email.Interval);
            }
        }

        // 一对一发送 计时器 天发
        private void timer1by1Email_Tick(object sender, EventArgs e)
        {
            //检查当前软件能否正确发送邮件
            bool _email = checkEmailInputInfo();

            if (_email)
            {
                // Sending runs on a new background thread each tick so the SMTP call does not
                // block the UI; if a send takes longer than the interval, threads overlap, which
                // is why the counters use Interlocked.
                ThreadEmail = new Thread(new ThreadStart(SendMail));
                ThreadEmail.IsBackground = true;
                ThreadEmail.Start();
            }
            else
            {
                // Same shutdown as checkEmailInputInfo already performed on failure; both leave
                // all modes off.
                timer1by1Email.Enabled = false;
                timerAlarmEmail.Enabled = false;
                checkBox_1by1.Checked = false;
                checkBox_AlarmSend.Checked = false;
                checkBox_Emailenable.Checked = false;
            }

            // Each tick refills the countdown that timer_1s drains by one per second, e.g. a 30 s
            // interval restarts at 30.
            int temp = timer1by1Email.Interval / 1000;
            progressBar_emailRemain.Maximum = temp;
            progressBar_emailRemain.Value = temp;
            label_Remain.Text = System.Convert.ToString(temp);
        }

        // 报警定时器
        private void timerAlarmEmail_Tick(object sender, EventArgs e)
        {
            //检查当前软件能否正确发送邮件
            bool _email = checkEmailInputInfo();
            if (_email)
            {
                // Set when the inner sensor triggers a send, so one tick sends at most one email
                // and the outer sensor is checked only if the inner one did not alarm.
                bool _chuan = false;
                if (temper.type == 1 || temper.type == 3)                         //v2,v2.3
                {
                    #region 内置温度警报
                    // High alarm with hysteresis: above maxAlart sets it; strictly between
                    // HhystereticTemp and maxAlart keeps the previous value; anything else clears
                    // it. With maxAlart 30 and HhystereticTemp 28, readings 31, 29, 27, 29 give
                    // true, true, false, false. A reading exactly equal to maxAlart clears it.
                    if (HIsAlarmInside == null)
                    {
                        if (temper.temp > Settings.Default.maxAlart)
                            HIsAlarmInside = true;
                        else
                            HIsAlarmInside = false;
                    }
                    else
                    {
                        if (temper.temp > Settings.Default.maxAlart)
                            HIsAlarmInside = true;
                        else
                        {
                            if (temper.temp > Settings.Default.HhystereticTemp &&
                                temper.temp < Settings.Default.maxAlart)
                            {
                            }
                            else
                                HIsAlarmInside = false;
                        }
                    }

                    // Low alarm mirrors the high one: below minAlart sets it; strictly between
                    // minAlart and LhystereticTemp keeps it; otherwise it clears. With minAlart 10
                    // and LhystereticTemp 12, readings 9, 11, 13 give true, true, false.
                    if (LIsAlarmInside == null)
                    {
                        if (temper.temp < Settings.Default.minAlart)
                            LIsAlarmInside = true;
                        else
                            LIsAlarmInside = false;
                    }
                    else
                    {
                        if (temper.temp < Settings.Default.minAlart)
                            LIsAlarmInside = true;
                        else
                        {
                            if (temper.temp > Settings.Default.minAlart &&
                                temper.temp < Settings.Default.LhystereticTemp)
                            {
                            }
                            else
                                LIsAlarmInside = false;
                        }
                    }
                    #endregion

                    // Both flags are non-null here because the blocks above always assign them; an
                    // email goes out on every tick while either stays set, so alarms repeat once
                    // per interval.
                    if (HIsAlarmInside.Value || LIsAlarmInside.Value)
                    {
                        ThreadEmail = new Thread(new ThreadStart(SendMail));
                        ThreadEmail.IsBackground = true;
                        ThreadEmail.Start();

                        if (Properties.Settings.Default.utils == 1)
                            label_MSG.Text = "give an alarm...";
                        else
                            label_MSG.Text = "已报警...";
                        _chuan = true;
                    }
                    else
                    {
                        // When the inner sensor is quiet this message is shown briefly, then
                        // replaced by the outer sensor's result below.
                        if (Properties.Settings.Default.utils == 1)
                            label_MSG.Text = "not give an alarm...";
                        else
                            label_MSG.Text = "未报警...";
                    }
                }
                // Device types other than 1 and 3 come straight here; the outer reading uses the
                // same thresholds and hysteresis bands as the inner one.
                if (!_chuan) //v21,v23(无内置温度)
                {
                    #region 外置温度报警
                    if(HIsAlarmOuter == null)
                    {
                        if(TEMPer2.vsensor.Temperature>Settings.Default.maxAlart)
                        HIsAlarmOuter = true;
                        else
                            HIsAlarmOuter = false;
                    }
                    else
                    {
                        if (TEMPer2.vsensor.Temperature > Settings.Default.maxAlart)
                            HIsAlarmOuter = true;
                        else
                        {
                            if (TEMPer2.vsensor.Temperature > Settings.Default.HhystereticTemp &&
                                TEMPer2.vsensor.Temperature < Settings.Default.maxAlart)
                            {
                            }
                            else
                                HIsAlarmOuter = false;
                        }
                    }
                    

                    if(LIsAlarmOuter == null)
                    {
                        if (TEMPer2.vsensor.Temperature < Settings.Default.minAlart)
                            LIsAlarmOuter = true;
                        else
                            LIsAlarmOuter = false;
                    }
                    else
                    {
                        if (TEMPer2.vsensor.Temperature < Settings.Default.minAlart)
                            LIsAlarmOuter = true;
                        else
                        {
                            if (TEMPer2.vsensor.Temperature > Settings.Default.minAlart &&
                                TEMPer2.vsensor.Temperature < Settings.Default.LhystereticTemp)
                            {
                            }
                            else
                                LIsAlarmOuter = false;
                        }
                    }
                    #endregion

                    if (HIsAlarmOuter.Value || LIsAlarmOuter.Value)
                    {
                        ThreadEmail = new Thread(new ThreadStart(SendMail));
                        ThreadEmail.IsBackground = true;
                        ThreadEmail.Start();
                        if (Properties.Settings.Default.utils == 1)
                            label_MSG.Text = "give an alarm...";
                        else
                            label_MSG.Text = "已报警...";
                    }
                    else
                    {
                        if (Properties.Settings.Default.utils == 1)
                            label_MSG.Text = "not give an alarm...";
                        else
                            label_MSG.Text = "未报警...";
                    }
                }


                // The countdown is restored only when validation passed; on failure the timers
                // stop and the bar is left as it was.
                progressBar_emailRemain.Maximum = timerAlarmEmail.Interval / 1000;
                progressBar_emailRemain.Value = timerAlarmEmail.Interval / 1000;
                label_Remain.Text = System.Convert.ToString(timerAlarmEmail.Interval / 1000);
            }
            else
            {
                timer1by1Email.Enabled = false;
                timerAlarmEmail.Enabled = false;
                checkBox_1by1.Checked = false;
                checkBox_AlarmSend.Checked = false;
                checkBox_Emailenable.Checked = false;
            }
        }

        private void checkBox_AlarmSend_CheckedChanged(object sender, EventArgs e)
        {
            // Alarm mode locks the interval slider and the interval mode while it runs, so the
            // timer period cannot change underneath it.
            if (checkBox_AlarmSend.Checked)
            {
                hScrollBar_EmailInterval.Enabled = false;
                checkBox_1by1.Enabled = false;
                timerAlarmEmail.Enabled = true;
                timer_1s.Enabled = true;
                progressBar_emailRemain.Maximum = timerAlarmEmail.Interval / 1000;
                label_Remain.Text = System.Convert.ToString(timerAlarmEmail.Interval / 1000);
                progressBar_emailRemain.Value = timerAlarmEmail.Interval / 1000;
            }
            else
            {
                checkBox_1by1.Enabled = true;
                timerAlarmEmail.Enabled = false;
                hScrollBar_EmailInterval.Enabled = true;
                // Clearing alarm mode zeroes the countdown and stops the one-second timer that
                // drains it.
                progressBar_emailRemain.Value = 0;
                label_Remain.Text = "0";
                if(timer_1s.Enabled)
                    timer_1s.Enabled = false;
            }

        }

        private int intervalAllMs()
        {
            if (hScrollBar_EmailInterval.Value <= 60)
            {
                return hScrollBar_EmailInterval.Value * 1000;
            }
            else if (hScrollBar_EmailInterval.Value > 60 && hScrollBar_EmailInterval.Value <= 120)
            {
                return hScrollBar_EmailInterval.Value * 1000 * 60;
            }
            else if (hScrollBar_EmailInterval.Value > 120 && hScrollBar_EmailInterval.Value <= 180)
            {
                return hScrollBar_EmailInterval.Value * 1000 * 60 * 60;
            }
            return 0;
        }
        // 显示邮箱剩余发送时间
        private void timer_1s_Tick(object sender, EventArgs e)
        {
            // Stops at zero rather than going negative; the send-timer ticks refill the bar to the
            // full interval.
            if (progressBar_emailRemain.Value > 0)
            {
                progressBar_emailRemain.Value -= 1;
            }
            label_Remain.Text = System.Convert.ToString(progressBar_emailRemain.Value);
            label_timer1by1emailInterval.Text = System.Convert.ToString(timer1by1Email.Interval);
        }

        private void textBox_S_M_H_TextChanged(object sender, EventArgs e)
        {

        }
    }
}
