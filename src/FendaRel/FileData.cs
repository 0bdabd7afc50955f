/*
 * Describes one file by its name, md5 string and long size.
 */
using FendaRel;

namespace FendaRel
{
    public class FileData
    {
        public string name;
        public string md5;
        public long size;
    }
}
