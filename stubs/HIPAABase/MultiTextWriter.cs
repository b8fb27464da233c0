// Stand-in for the base library's tee writer (HIPAAUtilities.MultiTextWriter): writes to each given writer, skipping a null one.
using System.IO;
using System.Linq;
using System.Text;

namespace HIPAAUtilities
{
    public class MultiTextWriter : TextWriter
    {
        private readonly TextWriter[] _writers;

        public MultiTextWriter(params TextWriter[] writers)
        {
            _writers = writers.Where(w => w != null).ToArray();
        }

        public override Encoding Encoding => Encoding.UTF8;

        public override void Write(char value)
        {
            foreach (var writer in _writers)
            {
                writer.Write(value);
            }
        }

        public override void Write(string value)
        {
            foreach (var writer in _writers)
            {
                writer.Write(value);
            }
        }

        public override void Flush()
        {
            foreach (var writer in _writers)
            {
                writer.Flush();
            }
        }
    }
}
