/*
 * Holds two process-wide static email flags, both false at start.
 */
namespace TEMPerV21.ClassModle
{
    public class GlobalV
    {
        public class EmailFlag
        {
            public static bool EmailAlarmSentFlag = false;    //报警发送
            public static bool EmailIntervalSendFlag = false; //间隔发送
        }
    }
}
