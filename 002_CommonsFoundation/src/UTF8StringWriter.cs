/*
 * A StringWriter that reports UTF-8 as its encoding, so XML writers using it declare utf-8 instead
 * of the writer's default UTF-16.
 */
using System.IO;
using System.Text;

namespace Commons.Foundation
{
    public class UTF8StringWriter : StringWriter
    {
        public override Encoding Encoding { get { return Encoding.UTF8; } }
    }
}
