// Stand-in for BRITEZA.XTrend.Core's F10 file reader: F10FileManager, IndexHead, IndexRecord.
using System;
using System.Text;

namespace BRITEZA.XTrend.Core
{
    /// <summary>The head of an F10 index: how many records follow it.</summary>
    public struct IndexHead
    {
        public int IdxNum;
    }

    /// <summary>One category of an F10 index: its title and where its text lies in the text file FilePath.</summary>
    public struct IndexRecord
    {
        public string Title;
        public char[] FilePath;
        public int Offset;
        public int Length;
    }

    /// <summary>
    /// Reads an F10 file pair, inflated. The index (.f10): IdxNum (int32), then IdxNum records of 72 bytes:
    /// title and text file name (32 bytes each, UTF-8 padded with zeros), offset and length of the text in bytes
    /// (int32 each). The text (.txt): UTF-8. Numbers are little-endian.
    /// </summary>
    public class F10FileManager
    {
        const int NameSize = 32, RecordSize = 2 * NameSize + 8;
        byte[] contents;

        /// <summary>The index file's bytes.</summary>
        public byte[] AllBytes { get; set; }

        /// <summary>The text file's bytes.</summary>
        public byte[] Contents { set { contents = value; } }

        /// <summary>The index head; no records when the index is shorter than a head.</summary>
        public IndexHead ReadF10FileTitle()
        {
            return new IndexHead { IdxNum = AllBytes.Length < 4 ? 0 : BitConverter.ToInt32(AllBytes, 0) };
        }

        public IndexRecord ReadSingleF10FileRecord(int i)
        {
            int at = 4 + i * RecordSize;
            return new IndexRecord
            {
                Title = ChangeArrayToString(Encoding.UTF8.GetChars(AllBytes, at, NameSize)),
                FilePath = Encoding.UTF8.GetChars(AllBytes, at + NameSize, NameSize),
                Offset = BitConverter.ToInt32(AllBytes, at + 2 * NameSize),
                Length = BitConverter.ToInt32(AllBytes, at + 2 * NameSize + 4),
            };
        }

        /// <summary>A name as stored: the characters before the padding.</summary>
        public string ChangeArrayToString(char[] name)
        {
            return new string(name).TrimEnd('\0');
        }

        /// <summary>The text at offset, length bytes long, of the text file path (its bytes are Contents).</summary>
        public string ReadFileContent(string path, int offset, int length)
        {
            return Encoding.UTF8.GetString(contents, offset, length);
        }
    }
}
