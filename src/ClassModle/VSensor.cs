/*
 * Plain holder pairing one temperature reading with its formatted time.
 */
namespace TEMPerV21.ClassModle
{
    // 外置(或唯一)传感器的读数
    public class VSensor
    {
        public double Temperature;
        public string Time;
    }
}
