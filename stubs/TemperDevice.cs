// Stand-in for the USB thermometer, which these machines lack. Each write of the text file
// temper-device.txt in the working directory is one reading: a line "type inner outer", for
// example "1 24.5 18.0"; a type-2 device has one sensor: "2 25.0". The reading's time is the
// file's write time. No file, or a line it can't read, means no device.
using System;
using System.Globalization;
using System.IO;

namespace TEMPerV21
{
    public class TemperDevice
    {
        private const string FileName = "temper-device.txt";

        public bool Read(out int type, out double inner, out double outer, out DateTime time)
        {
            type = 0; inner = outer = 0; time = DateTime.MinValue;
            try
            {
                time = File.GetLastWriteTime(FileName);
                string[] parts = File.ReadAllText(FileName).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 2 || !int.TryParse(parts[0], out type) ||
                    !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out inner))
                    return false;
                outer = inner;
                return parts.Length < 3 || double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out outer);
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
