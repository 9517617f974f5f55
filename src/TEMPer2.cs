/*
 * Main window that polls a thermometer every second and shows the current, highest, lowest and
 * mean temperature for the inner and outer sensor. It logs when no device answers. The constructor
 * creates the email window and gives it a reference back to this form. On load the form takes a
 * first reading, then shows that window beside itself. Each new reading updates the form's fields
 * and the shared static vsensor before both label rows are redrawn through ShowReading. On close,
 * the email fields and all settings are saved.
 */
using System;
using System.Windows.Forms;
using TEMPerV21.ClassModle;
using TEMPerV21.Properties;

namespace TEMPerV21
{
    // SendMail 通过它在界面线程上更新发送计数
    public delegate void ChangeText(Label lbltext, Int32 sentCount, Int32 failedCount);

    // 主界面: 内置与外置传感器的当前、最高、最低、平均温度和日志
    public class TEMPer2 : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label label_current;
        private Label label_max;
        private Label label_min;
        private Label label_avg;
        private Label label_inner;
        public Label lb_currentTemper;
        public Label lb_maxTemper;
        public Label lb_minTemper;
        public Label lb_avgTemper;
        private Label label_outer;
        public Label lbltemp;
        public Label lblmaxtemp;
        public Label lblmintemp;
        public Label lblavgtemp;
        public RichTextBox richTextBox_log;
        private Button btn_email;
        private System.Windows.Forms.Timer timer_device;

        public int type = 0;                          //设备类型: 1,3 有内置和外置传感器; 2 只有一个
        public double temp = 0;                       //内置(或唯一)温度
        /// <summary>
        /// Static, so every TEMPer2 instance shares it; it holds the outer value for types 1 and 3
        /// and the inner one otherwise.
        /// </summary>
        public static VSensor vsensor = new VSensor(); //外置(或唯一)温度
        public Email email = null;
        private TemperDevice device = new TemperDevice();
        /// <summary>
        /// Write time of the last accepted reading; a tick that returns the same time is skipped,
        /// so one reading is not counted twice.
        /// </summary>
        private DateTime readingTime;
        /// <summary>
        /// Limits the no-device message to one line per outage; the next successful read clears it.
        /// </summary>
        private bool noDeviceLogged = false;
        private int count = 0;                        //读数个数
        private double[] innerStat = new double[3];   //最高, 最低, 总和
        private double[] outerStat = new double[3];

        public TEMPer2()
        {
            InitializeComponent();
            email = new Email();
            email.temper = this;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label_current = new System.Windows.Forms.Label();
            this.label_max = new System.Windows.Forms.Label();
            this.label_min = new System.Windows.Forms.Label();
            this.label_avg = new System.Windows.Forms.Label();
            this.label_inner = new System.Windows.Forms.Label();
            this.lb_currentTemper = new System.Windows.Forms.Label();
            this.lb_maxTemper = new System.Windows.Forms.Label();
            this.lb_minTemper = new System.Windows.Forms.Label();
            this.lb_avgTemper = new System.Windows.Forms.Label();
            this.label_outer = new System.Windows.Forms.Label();
            this.lbltemp = new System.Windows.Forms.Label();
            this.lblmaxtemp = new System.Windows.Forms.Label();
            this.lblmintemp = new System.Windows.Forms.Label();
            this.lblavgtemp = new System.Windows.Forms.Label();
            this.richTextBox_log = new System.Windows.Forms.RichTextBox();
            this.btn_email = new System.Windows.Forms.Button();
            this.timer_device = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // label_current
            // 
            this.label_current.AutoSize = true;
            this.label_current.Location = new System.Drawing.Point(80, 15);
            this.label_current.Name = "label_current";
            this.label_current.Text = "Current";
            // 
            // label_max
            // 
            this.label_max.AutoSize = true;
            this.label_max.Location = new System.Drawing.Point(160, 15);
            this.label_max.Name = "label_max";
            this.label_max.Text = "Max";
            // 
            // label_min
            // 
            this.label_min.AutoSize = true;
            this.label_min.Location = new System.Drawing.Point(240, 15);
            this.label_min.Name = "label_min";
            this.label_min.Text = "Min";
            // 
            // label_avg
            // 
            this.label_avg.AutoSize = true;
            this.label_avg.Location = new System.Drawing.Point(320, 15);
            this.label_avg.Name = "label_avg";
            this.label_avg.Text = "Avg";
            // 
            // label_inner
            // 
            this.label_inner.AutoSize = true;
            this.label_inner.Location = new System.Drawing.Point(12, 40);
            this.label_inner.Name = "label_inner";
            this.label_inner.Text = "Inner:";
            // 
            // lb_currentTemper
            // 
            this.lb_currentTemper.AutoSize = true;
            this.lb_currentTemper.Location = new System.Drawing.Point(80, 40);
            this.lb_currentTemper.Name = "lb_currentTemper";
            // 
            // lb_maxTemper
            // 
            this.lb_maxTemper.AutoSize = true;
            this.lb_maxTemper.Location = new System.Drawing.Point(160, 40);
            this.lb_maxTemper.Name = "lb_maxTemper";
            // 
            // lb_minTemper
            // 
            this.lb_minTemper.AutoSize = true;
            this.lb_minTemper.Location = new System.Drawing.Point(240, 40);
            this.lb_minTemper.Name = "lb_minTemper";
            // 
            // lb_avgTemper
            // 
            this.lb_avgTemper.AutoSize = true;
            this.lb_avgTemper.Location = new System.Drawing.Point(320, 40);
            this.lb_avgTemper.Name = "lb_avgTemper";
            // 
            // label_outer
            // 
            this.label_outer.AutoSize = true;
            this.label_outer.Location = new System.Drawing.Point(12, 65);
            this.label_outer.Name = "label_outer";
            this.label_outer.Text = "Outer:";
            // 
            // lbltemp
            // 
            this.lbltemp.AutoSize = true;
            this.lbltemp.Location = new System.Drawing.Point(80, 65);
            this.lbltemp.Name = "lbltemp";
            // 
            // lblmaxtemp
            // 
            this.lblmaxtemp.AutoSize = true;
            this.lblmaxtemp.Location = new System.Drawing.Point(160, 65);
            this.lblmaxtemp.Name = "lblmaxtemp";
            // 
            // lblmintemp
            // 
            this.lblmintemp.AutoSize = true;
            this.lblmintemp.Location = new System.Drawing.Point(240, 65);
            this.lblmintemp.Name = "lblmintemp";
            // 
            // lblavgtemp
            // 
            this.lblavgtemp.AutoSize = true;
            this.lblavgtemp.Location = new System.Drawing.Point(320, 65);
            this.lblavgtemp.Name = "lblavgtemp";
            // 
            // btn_email
            // 
            this.btn_email.Location = new System.Drawing.Point(12, 95);
            this.btn_email.Name = "btn_email";
            this.btn_email.Size = new System.Drawing.Size(90, 25);
            this.btn_email.Text = "Email...";
            this.btn_email.UseVisualStyleBackColor = true;
            this.btn_email.Click += new System.EventHandler(this.btn_email_Click);
            // 
            // richTextBox_log
            // 
            this.richTextBox_log.Location = new System.Drawing.Point(12, 130);
            this.richTextBox_log.Name = "richTextBox_log";
            this.richTextBox_log.ReadOnly = true;
            this.richTextBox_log.Size = new System.Drawing.Size(376, 160);
            // 
            // timer_device
            // 
            this.timer_device.Enabled = true;
            this.timer_device.Interval = 1000;
            this.timer_device.Tick += new System.EventHandler(this.timer_device_Tick);
            // 
            // TEMPer2
            // 
            this.ClientSize = new System.Drawing.Size(400, 302);
            this.Controls.Add(this.label_current);
            this.Controls.Add(this.label_max);
            this.Controls.Add(this.label_min);
            this.Controls.Add(this.label_avg);
            this.Controls.Add(this.label_inner);
            this.Controls.Add(this.lb_currentTemper);
            this.Controls.Add(this.lb_maxTemper);
            this.Controls.Add(this.lb_minTemper);
            this.Controls.Add(this.lb_avgTemper);
            this.Controls.Add(this.label_outer);
            this.Controls.Add(this.lbltemp);
            this.Controls.Add(this.lblmaxtemp);
            this.Controls.Add(this.lblmintemp);
            this.Controls.Add(this.lblavgtemp);
            this.Controls.Add(this.btn_email);
            this.Controls.Add(this.richTextBox_log);
            this.Name = "TEMPer2";
            this.Text = "TEMPer2";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.TEMPer2_FormClosed);
            this.Load += new System.EventHandler(this.TEMPer2_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void TEMPer2_Load(object sender, EventArgs e)
        {
            timer_device_Tick(this, EventArgs.Empty);   //先读一次, 报警判断不用空读数
            email.StartPosition = FormStartPosition.Manual;
            // Manual start position is needed for Location to be honoured; this puts the email
            // window against this form's right edge, aligned to its top.
            email.Location = new System.Drawing.Point(this.Right, this.Top);
            email.Show();
        }

        private void btn_email_Click(object sender, EventArgs e)
        {
            email.Show();
            email.Activate();
        }

        private void TEMPer2_FormClosed(object sender, FormClosedEventArgs e)
        {
            // SaveEmailInfo runs first, so whatever it writes into Settings is included in the
            // file that Save writes next.
            email.SaveEmailInfo();
            Settings.Default.Save();
        }

        // 每秒读取设备; 每个新读数计入最高、最低和平均
        private void timer_device_Tick(object sender, EventArgs e)
        {
            int t;
            double inner, outer;
            DateTime time;
            if (!device.Read(out t, out inner, out outer, out time))
            {
                if (!noDeviceLogged)
                {
                    if (Settings.Default.utils == 1)
                        richTextBox_log.AppendText("no device found.. \n");
                    else
                        richTextBox_log.AppendText("未找到设备.. \n");
                }
                noDeviceLogged = true;
                return;
            }
            noDeviceLogged = false;
            if (time == readingTime)
                return;
            readingTime = time;
            type = t;
            temp = inner;
            // Type 2 has one sensor, so its inner value also fills the outer slot and feeds the
            // outer statistics.
            vsensor.Temperature = (type == 1 || type == 3) ? outer : inner;
            vsensor.Time = time.ToString("yyyy-MM-dd HH:mm:ss");
            // Both rows share count: it rises once, before the two ShowReading calls, so both
            // averages divide by the same number.
            count++;
            ShowReading(temp, innerStat, lb_currentTemper, lb_maxTemper, lb_minTemper, lb_avgTemper);
            ShowReading(vsensor.Temperature, outerStat, lbltemp, lblmaxtemp, lblmintemp, lblavgtemp);
            // For type 2 the outer statistics keep accumulating; only their labels are blanked.
            if (type != 1 && type != 3)
                lbltemp.Text = lblmaxtemp.Text = lblmintemp.Text = lblavgtemp.Text = "";
        }

        private void ShowReading(double value, double[] stat, Label current, Label max, Label min, Label avg)
        {
            // On the first reading, max and min start from the value itself, while the sum starts
            // from the array's zero. For example, inner readings 24.5 then 26.5 give max 26.50,
            // min 24.50 and avg 51 / 2 = 25.50.
            if (count == 1)
            {
                stat[0] = stat[1] = value;
            }
            stat[0] = Math.Max(stat[0], value);
            stat[1] = Math.Min(stat[1], value);
            stat[2] += value;
            current.Text = value.ToString("0.00");
            max.Text = stat[0].ToString("0.00");
            min.Text = stat[1].ToString("0.00");
            avg.Text = (stat[2] / count).ToString("0.00");
        }
    }
}
