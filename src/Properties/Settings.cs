/*
 * Per-user application settings that persist the mail account, the recipients, the mail modes, the
 * interval slider, the log language and the alarm limits. Every property reads and writes the
 * shared indexer under its own key, so the stored type must match the property type or the
 * getter's cast throws. Only the sender password is transformed: it is encrypted with Windows
 * DPAPI for the current user on write and decrypted on read. Changes stay in memory until Save;
 * Reset and Reload replace them with the defaults or the last saved file.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace TEMPerV21.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// One process-wide instance, wrapped by Synchronized so that threads can read and write it
        /// concurrently without corrupting the settings table.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string fromemail
        {
            get { return ((string)(this["fromemail"])); }
            set { this["fromemail"] = value; }
        }

        // Kept encrypted for the current user; a password saved in plain text before is read as it is.
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string fromemailpassword
        {
            get
            {
                string stored = ((string)(this["fromemailpassword"]));
                // Decodes the Base64, decrypts under the current user's key with no extra entropy,
                // then decodes UTF-8. Any failure on the way, such as text that is not Base64 or
                // bytes another user encrypted, lands in the catch and returns the stored text
                // unchanged.
                try { return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser)); }
                catch (Exception) { return stored; }
            }
            // Setting "secret" stores a Base64 string unlike "secret", and the getter returns
            // "secret" again for the same Windows user. The entropy argument must stay null here
            // and in the getter, or values already stored no longer decrypt. A null value throws
            // in GetBytes before anything is stored.
            set { this["fromemailpassword"] = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser)); }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string toemail
        {
            get { return ((string)(this["toemail"])); }
            set { this["toemail"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string toemail2
        {
            get { return ((string)(this["toemail2"])); }
            set { this["toemail2"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string mailpop3smtp
        {
            get { return ((string)(this["mailpop3smtp"])); }
            set { this["mailpop3smtp"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string receiverName
        {
            get { return ((string)(this["receiverName"])); }
            set { this["receiverName"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string receiverName2
        {
            get { return ((string)(this["receiverName2"])); }
            set { this["receiverName2"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string sendName
        {
            get { return ((string)(this["sendName"])); }
            set { this["sendName"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string popsmtp
        {
            get { return ((string)(this["popsmtp"])); }
            set { this["popsmtp"] = value; }
        }

        /// <summary>
        /// Restores the interval-mail checkbox; when true at start, the interval mail timer runs.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Email_1by1Flag
        {
            get { return ((bool)(this["Email_1by1Flag"])); }
            set { this["Email_1by1Flag"] = value; }
        }

        /// <summary>
        /// Same as the interval flag, but for the alarm-mail checkbox.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Email_AlarmFlag
        {
            get { return ((bool)(this["Email_AlarmFlag"])); }
            set { this["Email_AlarmFlag"] = value; }
        }

        /// <summary>
        /// Master switch; while False, the mode checkboxes stay disabled.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Email_enableFlag
        {
            get { return ((bool)(this["Email_enableFlag"])); }
            set { this["Email_enableFlag"] = value; }
        }

        /// <summary>
        /// A slider position, not a duration: 1 to 59 are seconds, 60 to 118 are value minus 59
        /// minutes, and 119 and up are value minus 118 hours. So 75 is 16 minutes (960000 ms), 180
        /// is 62 hours, and the default 1 is one second.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int Email_hScrollBar
        {
            get { return ((int)(this["Email_hScrollBar"])); }
            set { this["Email_hScrollBar"] = value; }
        }

        /// <summary>
        /// Log language: 1 writes English messages, and any other value writes Chinese ones.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int utils
        {
            get { return ((int)(this["utils"])); }
            set { this["utils"] = value; }
        }

        /// <summary>
        /// Upper alarm limit; with the default 30, a reading of 31 raises an alarm.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public double maxAlart
        {
            get { return ((double)(this["maxAlart"])); }
            set { this["maxAlart"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public double minAlart
        {
            get { return ((double)(this["minAlart"])); }
            set { this["minAlart"] = value; }
        }

        /// <summary>
        /// With the default 28, an alarm raised at 31 still holds at 29 and ends at 25.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("28")]
        public double HhystereticTemp
        {
            get { return ((double)(this["HhystereticTemp"])); }
            set { this["HhystereticTemp"] = value; }
        }

        /// <summary>
        /// Default 12 sits two degrees inside minAlart, as 28 sits two inside maxAlart.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("12")]
        public double LhystereticTemp
        {
            get { return ((double)(this["LhystereticTemp"])); }
            set { this["LhystereticTemp"] = value; }
        }
    }
}
