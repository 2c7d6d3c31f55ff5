using System;
using System.IO;
using System.Text;

namespace ProductionFlashing
{
    public static class DFUVersionHelper
    {
        /// <summary>
        /// Reads a 4-byte field at verStart + offset; the caller must leave four bytes after that
        /// position or indexing throws.
        /// </summary>
        private static int ReadPointer(byte[] data, int verStart, int offset)
        {
            int pos = verStart + offset;
            // Assembles a little-endian 32-bit value from four bytes, e.g. bytes 10 20 00 00 give
            // 0x2010 (8208); a top byte of 0x80 or more yields a negative int.
            return (0xff & data[pos]) | (0xff & data[pos + 1]) << 8 | (0xff & data[pos + 2]) << 16 | (0xff & data[pos + 3]) << 24;
        }

        private static string ReadString(byte[] data, int verStart, int stringPointer, int offset)
        {
            int pointerVal = ReadPointer(data, verStart, offset);
            // A zero pointer means the field is empty, and it reads as the text "0" rather than as
            // an empty string.
            if (pointerVal == 0)
                return "0";

            // Pointers hold absolute addresses and stringPointer is the address that maps to
            // verStart, so pointer minus stringPointer plus verStart is the file position, e.g.
            // pointer 0x2010, start 0x2000 and verStart 500 give position 516.
            int pos = pointerVal - stringPointer + verStart;
            return ReadString(data, ref pos);
        }

        /// <summary>
        /// Clears all four outputs first, so on a false return they hold empty strings or whatever
        /// was read before a later check failed.
        /// </summary>
        public static bool GetDFUVersionInfo(string filename, ref string BuildVersion, ref string BuildNumber, 
            ref string BuildDate, ref string BuildBranch)
        {
            FileStream stream = null;
            BuildVersion = "";
            BuildDate = "";
            BuildBranch = "";
            BuildNumber = "";

            try
            {
                // FileShare.Write allows other writers to keep the file open while it is read.
                stream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Write);

                long length = stream.Length;

                // A single byte array is limited to int-indexed lengths, so larger files are
                // rejected here.
                if (length > Int32.MaxValue)
                    throw new Exception("j00r firmware is too damn big...");

                byte[] firmware = new byte[length];
                stream.Read(firmware, 0, System.Convert.ToInt32(length));

                byte[] verMarker = Encoding.ASCII.GetBytes("$VER");

                // look for the start of the version block, assuming that $VER is unique...
                int count = 0;
                int pos = 0;
                // On a partial match pos stays put while count advances; a mismatch, or the end of
                // the array in a partial match, resets count and moves pos by one.
                while (pos < length)
                {
                    if (pos + count < length && firmware[pos + count] == verMarker[count])
                        count++;
                    else
                    {
                        count = 0;
                        pos++;
                    }
                    if (count == verMarker.Length)
                        break;
                }

                // if we don't find the magic $VER
                if (pos == length)
                {
                    // look for .elf, searching only the last 10K of the file
                   
                    byte[] elfMarker = Encoding.ASCII.GetBytes(".elf");
                    count = 0;
                    pos = 0;
                    // Files of 10000 bytes or fewer are searched from the start.
                    if (length > 10000) 
                        pos = (int)length - 10000;
                    while (pos < length)
                    {
                        if (pos + count < length && firmware[pos + count] == elfMarker[count])
                            count++;
                        else
                        {
                            count = 0;
                            pos++;
                        }
                        if (count == elfMarker.Length)
                            break;
                    }
                    if (pos == length)
                        return false;

                    // Walks backwards to the null just before the ".elf" name; position 0 or
                    // running off the array counts as not found.
                    FindNull(firmware, ref pos, false);
                    if ((pos == 0) || (pos >= firmware.Length))
                        return false;

                    // Backwards again, past the run of nulls, to the end of the preceding field.
                    FindNonNull(firmware, ref pos, false);
                    // skip everything until we find something that's not a null
                    if ((pos == 0) || (pos >= firmware.Length))
                        return false;

                    // Backwards to the null that opens that field, so the following increment
                    // lands on its first byte.
                    FindNull(firmware, ref pos, false);
                    if ((pos == 0) || (pos >= firmware.Length))
                        return false;

                    pos++;
                    // Skip the unknown number
                    if ((pos == 0) || (pos >= firmware.Length))
                        return false;

                    BuildDate = ReadString(firmware, ref pos);
                    // read the date yyyy/mm/dd
                    if ((pos == 0) || (pos >= firmware.Length))
                        return false;

                    FindNonNull(firmware, ref pos, true);
                    // skip the time (or whatever 4th item)
                    if ((pos == 0) || (pos >= firmware.Length))
                        return false;

                    // The return value is discarded; the read only advances pos past the field.
                    ReadString(firmware, ref pos);
                    // read the overall font count (don't care)
                    if ((pos == 0) || (pos >= firmware.Length))
                        return false;

                    FindNonNull(firmware, ref pos, true);
                    // skip any zeroes
                    if ((pos == 0) || (pos >= firmware.Length))
                        return false;

                    BuildVersion = ReadString(firmware, ref pos);
                    // read version major,minor,bug,?
                    if ((pos == 0) || (pos >= firmware.Length))
                        return false;

                    FindNonNull(firmware, ref pos, true);
                    if ((pos == 0) || (pos >= firmware.Length))
                        return false;

                    BuildBranch = ReadString(firmware, ref pos);
                    // read branch
                    if ((pos == 0) || (pos >= firmware.Length))
                        return false;

                }
                else
                {
                    #region new j00r firmware reading
                    // pos is the offset of "$VER" in the file; each table entry after it is a
                    // 4-byte pointer.
                    int verStart = pos;
                    // The pointer at offset 8 gives the address that maps to verStart; string
                    // pointers begin at offset 12 and advance by 4.
                    int offset = 8;
                    int stringPointer = 0;
                    // read the pointer to where the strings begin
                    stringPointer = ReadPointer(firmware, verStart, offset);

                    // read the version ID
                    offset = offset + 4;
                    // Skipped fields are still read in order so that offset matches the fixed
                    // table layout.
                    ReadString(firmware, verStart, stringPointer, offset);
                    offset = offset + 4;
                    // read the version string
                    string VersionStr = ReadString(firmware, verStart, stringPointer, offset);
                    offset = offset + 4;
                    // read the build time
                    string BuildTime = ReadString(firmware, verStart, stringPointer, offset);
                    offset = offset + 4;
                    // read the version guid
                    string VersionGUID = ReadString(firmware, verStart, stringPointer, offset);
                    offset = offset + 4;
                    // read the owner of the build
                    ReadString(firmware, verStart, stringPointer, offset);
                    offset = offset + 4;
                    // read the feature lock string for firmware
                    ReadString(firmware, verStart, stringPointer, offset);
                    offset = offset + 4;
                    // read the build config string for firmware
                    ReadString(firmware, verStart, stringPointer, offset);
                    offset = offset + 4;
                    // read the time/date stamp of when the new os entry point function was compiled
                    ReadString(firmware, verStart, stringPointer, offset);
                    offset = offset + 4;
                    // read the build number for the product
                    string BuildNumb = ReadString(firmware, verStart, stringPointer, offset);

                    BuildDate = BuildTime;
                    BuildVersion = VersionStr;
                    // The version GUID is reported as the branch in this layout.
                    BuildBranch = VersionGUID;
                    BuildNumber = BuildNumb;
                    #endregion
                }

                return true;
            } 
            catch
            {
                // Closing here as well as in finally is harmless, since Close may be called more
                // than once.
                if (stream != null)
                    stream.Close();
                return false;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
        }

        /// <summary>
        /// Stops on a zero byte or when pos reaches 0 or the array end, so a null at index 0 is
        /// never reported; callers treat pos 0 as failure.
        /// </summary>
        private static void FindNull(byte[] data, ref int pos, bool bForward)
        {
            while ((pos > 0) && (pos < data.Length))
            {
                if (data[pos] == 0)
                    return;
                if (bForward)
                    pos = pos + 1;
                else
                    pos = pos - 1;
            }
        }

        /// <summary>
        /// Same bounds as FindNull but stops on the first non-zero byte.
        /// </summary>
        private static void FindNonNull(byte[] data, ref int pos, bool bForward)
        {
            while ((pos > 0) && (pos < data.Length))
            {
                if (data[pos] != 0)
                    return;
                if (bForward)
                    pos = pos + 1;
                else
                    pos = pos - 1;
            }
        }

        /// <summary>
        /// Each byte maps to one char, and pos is left on the terminating null, or at the array end
        /// when there is none.
        /// </summary>
        private static string ReadString(byte[] data, ref int pos)
        {
            string str = "";

            while (pos < data.Length)
            {
                if (data[pos] == 0)
                    break;
                str = str + Convert.ToChar(data[pos]);
                pos = pos + 1;
            }

            return str;
        }
    }
}
