/*
 * Encodes and decodes a variable-length unsigned integer whose first byte's leading bits give the
 * total length of 1, 2, 3, 4, 5 or 9 bytes, with the rest big-endian. getBytes writes only the 1-,
 * 2-, 5- and 9-byte forms, while getValue reads all of them and returns the byte count consumed so
 * a caller can advance its offset.
 */
namespace ColabClient
{
public class MumbleNum
{
	
	public ulong Value;
	
	public MumbleNum()
	{
	}
	
	/// <summary>
	/// Returns the number of bytes the value was contained within.
	/// </summary>
	/// <param name="buf"></param>
	/// <param name="offset"></param>
	/// <param name="seq"></param>
	/// <returns></returns>
	public static int getValue(byte[] buf, int offset, out ulong seq)
	{
		
		byte b = buf[offset];
		if ((b & 0x80) == 0)
		{ //0xxxxxxx
			seq = (ulong) buf[offset];

			return 1;
		}
		else if ((b & 0x40) == 0)
		{ //10xxxxxx
			b -= 0x80;
			// Example: bytes 0x81 0x2C leave b = 0x01 after the marker is removed, so seq = 0x2C +
			// (1 << 8) = 300.
			seq = (ulong)(buf[offset + 1] + (b << 8));
			return 2;
		}
		else if ((b & 0x20) == 0)
		{ //110xxxxx
			seq = (ulong)(((b & 0x1F) << 16) + (buf[offset + 1] << 8) + buf[offset + 2]);
			return 3;
		}
		else if ((b & 0x10) == 0)
		{ //1110xxxx
			seq = (ulong)(((b & 0x0F) << 24) + (buf[offset + 1] << 16) + (buf[offset + 2] << 8) + buf[offset + 3]);
			return 4;
		}
		else if ((b & 0xFC) == 0xF0)
		{ //full 32bits of info
            seq = 0;
			for (int i = 1; i < 5; i++)
				seq = (seq << 8) | buf[offset + i];
			return 5;
		}
		else
		{ //64 bits of info
            // Any first byte matching none of the earlier patterns, including the 0xF4 written by
            // getBytes, is read as a 64-bit value from the next eight bytes.
            seq = 0;
			for (int i = 1; i < 9; i++)
				seq = (seq << 8) | buf[offset + i];
			return 9;
		}
		
		
	}
	
	/// <summary>
	/// Values 128 to 16383 take two bytes, e.g. 300 becomes 0x81 0x2C; larger values under 2^32
	/// take the 0xF0 marker plus four bytes. IncludeHeaderSpace is not read.
	/// </summary>
	public static byte[] getBytes(ulong Value, bool IncludeHeaderSpace)
	{
		
		
		if (Value < 128)
		{
			byte[] val = new byte[1];
			val[0] = (byte)Value;
			return val;
		}
		else if (Value < 128 * 128)
		{
			byte[] val = new byte[2];
			val[0] = (byte)(0x80 | ((Value & 0x3F00) >> 8));
			val[1] = (byte)(Value & 0xFF);
			return val;
		}
		else if (Value < 65536uL * 65536uL)
		{
			byte[] val = new byte[5];
			val[0] = (byte)(0xF0);
			for (int i = 1; i < 5; i++)
				val[i] = (byte)(Value >> (8 * (4 - i)));
			return val;
		}
		else
		{
			byte[] val = new byte[9];
			val[0] = (byte)(0xF4);
			for (int i = 1; i < 9; i++)
				val[i] = (byte)(Value >> (8 * (8 - i)));
			return val;
		}
		
	}
}
}
