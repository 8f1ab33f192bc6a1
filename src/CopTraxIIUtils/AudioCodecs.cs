/*
 * Loads codec register values and two equalizer tables from text files into in-memory arrays, then
 * sends them to a device over a USB HID link as hex-encoded packets. WriteAudioConfig fills
 * CODEC_DEFINES, WriteEQ1 fills EQ1_DEFINES and WriteEQ2 fills EQ2_DEFINES. WriteCodecs only reads
 * those arrays, so the loaders must run first or zero-filled tables are sent. The device link
 * comes from the constructor or from SetUSB.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using CopTraxII;

namespace CopTraxIIUtils
{
	public class AudioCodecs : TriggerBoxThread
	{
		/// <summary>
		/// Holds the 82 register values parsed by WriteAudioConfig; WriteCodecs sends indices 0-58
		/// in its first packet and 59-81 in its second.
		/// </summary>
		private uint[] CODEC_DEFINES = new uint[82]; 
		/// <summary>
		/// Fifty bytes filled by WriteEQ1: five bands of five 16-bit values, each stored high byte
		/// first. EQ2_DEFINES has the same layout and is filled by WriteEQ2.
		/// </summary>
		private uint[] EQ1_DEFINES = new uint[50];
		private uint[] EQ2_DEFINES = new uint[50];
		
		public AudioCodecs(GenericUSBHIDLibrary usb)
		{
			m_usb = usb;
		}	
		
		/// <summary>
		/// Replaces the device link used by every later WriteCodecs call.
		/// </summary>
		public void SetUSB(GenericUSBHIDLibrary usb)
		{
			m_usb = usb;
		}
		
		
		public bool WriteAudioConfig(String configFile)
		{	
			bool	success = false;			
			try
			{
				String	text = File.ReadAllText(configFile);
				
				// Lines are split on LF only, so each keeps its trailing CR, which is why every
				// compared string below ends in \r.
				String[] lines = text.Split('\n');
				
				// Look for the header line, if not correct format then return
				if(lines[0]!="; MAX98089 EVKIT Software Configuration File\r")
				{
					success = false;
				}
				else
				{
					// Go down until we find the codec section
					int startofline=0;
					// Leaves startofline at the index of the section header. If that header is
					// missing, the index runs past the last line and an IndexOutOfRangeException
					// escapes, since only IOException is caught.
					for(int i=0;lines[i]!="[Control Registers]\r";i++) startofline++;
					
					// advance past the control registers header line to the first data line
					startofline++;
					
					// Now start reading the values
					// Capture all the "register" values per the spec
					for(int i=startofline; i<(startofline+CODEC_DEFINES.Length);i++)
					{
						String sLine = lines[i];
						String[] splits = sLine.Split('\t');
						
						// get the value
						uint tmp = 0;
						// A null entry stores 0. Otherwise the first four characters are parsed as
						// hex; for example "0x1F" gives 31, since Convert accepts a 0x prefix in
						// base 16.
						if(splits[1]!="null\r") 
						{
							tmp = Convert.ToUInt16(splits[1].Substring(0,4),16);
						}
						CODEC_DEFINES[i-startofline]=tmp;
						Console.WriteLine(tmp);
					}			
					success = true;
				}
			}
			catch(IOException)
			{
				success = false;
				// The exception is rethrown, so callers see file errors rather than a false
				// result; false comes back only for a wrong header line.
				throw;							
			}

			return success;
		
		}

		/// <summary>
		/// Reads the eq1 file into the EQ1 values.
		/// </summary>
		/// <param name="eq1File">Eq1 file.</param>
		public bool WriteEQ1(String eq1File)
		{
			bool success = false;
			
			try
			{
				String	text = File.ReadAllText(eq1File);
				
				String[] lines = text.Split('\n');
		
				// Look for the Codec K line
				int offset = 0;
				// Reads five bands, with K lines at indices 1, 4, 7, 10 and 13 and each band's C
				// line right after, so the file needs at least 15 lines.
				for(int i=1;i<15;i+=3)
				{
					String line = lines[i];
					// The first three characters are dropped and the rest is split on single
					// spaces. Fields 2, 4 and 6 hold the three K values, and the last two have
					// three leading characters removed before parsing.
					line = line.Substring(3);
					String[] splits = line.Split(' ');
					uint b0 = Convert.ToUInt16(splits[2],16);
					uint b1 = Convert.ToUInt16(splits[4].Substring(3),16);
					String temp = splits[6].Substring(3);
					temp = temp.Substring(0,6);
					uint b2 = Convert.ToUInt16(temp,16);
					
					Console.WriteLine("K Hex values "+b0+" "+b1+" "+b2);
					
					// On a little-endian machine GetBytes puts the low byte first, so the stores
					// below write each value high byte first; for example 0x1234 becomes 0x12,
					// then 0x34.
					byte[] bytes0 = BitConverter.GetBytes(b0);
					byte[] bytes1 = BitConverter.GetBytes(b1);
					byte[] bytes2 = BitConverter.GetBytes(b2);
					
					EQ1_DEFINES[offset] = bytes0[1];
					EQ1_DEFINES[offset+1] = bytes0[0];
					EQ1_DEFINES[offset+2] = bytes1[1];
					EQ1_DEFINES[offset+3] = bytes1[0];
					EQ1_DEFINES[offset+4] = bytes2[1];
					EQ1_DEFINES[offset+5] = bytes2[0];
									
					Console.WriteLine("K byte values "+bytes0[1]+" "+bytes0[0]+" "+bytes1[1]+" "+bytes1[0]+" "+bytes2[1]+" "+bytes2[0]);
					
					line = lines[i+1];
					line = line.Substring(3);
					String[] second = line.Split(' ');
					b0 = Convert.ToUInt16(second[0].Substring(3),16);
					temp = second[2].Substring(3);
					b1 = Convert.ToUInt16(temp.Substring(0,6),16);

					Console.WriteLine("C Hex values "+b0+" "+b1);
					
					bytes0 = BitConverter.GetBytes(b0);
					bytes1 = BitConverter.GetBytes(b1);
					
					EQ1_DEFINES[offset+6] = bytes0[1];
					EQ1_DEFINES[offset+7] = bytes0[0];
					EQ1_DEFINES[offset+8] = bytes1[1];
					EQ1_DEFINES[offset+9] = bytes1[0];
					
					// Each band uses ten bytes (three K values and two C values), so five bands
					// fill all 50 entries.
					offset+=10;
					Console.WriteLine("C byte values "+bytes0[1]+" "+bytes0[0]+" "+bytes1[1]+" "+bytes1[0]);
					
				}				
				success = true;
			}
			catch(IOException)
			{
				// Only IOException becomes false here; format, substring and index errors from a
				// malformed line propagate to the caller.
				success = false;							
			}
			
			return success;
		}


		/// <summary>
		/// Reads the EQ2 file into the EQ2 values.
		/// </summary>
		/// <param name="eq2File">Eq2 file.</param>
		public bool WriteEQ2(String eq2File)
		{
			bool success = false;
			
			try
			{
				String	text = File.ReadAllText(eq2File);
				
				String[] lines = text.Split('\n');
		
				// Look for the Codec K line
				int offset = 0;
				// Same line positions, field parsing and byte layout as WriteEQ1, but the values
				// go into EQ2_DEFINES.
				for(int i=1;i<15;i+=3)
				{
					String line = lines[i];
					line = line.Substring(3);
					String[] splits = line.Split(' ');
					uint b0 = Convert.ToUInt16(splits[2],16);
					uint b1 = Convert.ToUInt16(splits[4].Substring(3),16);
					String temp = splits[6].Substring(3);
					temp = temp.Substring(0,6);
					uint b2 = Convert.ToUInt16(temp,16);
					
					Console.WriteLine("K Hex values "+b0+" "+b1+" "+b2);
					
					byte[] bytes0 = BitConverter.GetBytes(b0);
					byte[] bytes1 = BitConverter.GetBytes(b1);
					byte[] bytes2 = BitConverter.GetBytes(b2);
					
					EQ2_DEFINES[offset] = bytes0[1];
					EQ2_DEFINES[offset+1] = bytes0[0];
					EQ2_DEFINES[offset+2] = bytes1[1];
					EQ2_DEFINES[offset+3] = bytes1[0];
					EQ2_DEFINES[offset+4] = bytes2[1];
					EQ2_DEFINES[offset+5] = bytes2[0];
									
					Console.WriteLine("K byte values "+bytes0[1]+" "+bytes0[0]+" "+bytes1[1]+" "+bytes1[0]+" "+bytes2[1]+" "+bytes2[0]);
					
					line = lines[i+1];
					line = line.Substring(3);
					String[] second = line.Split(' ');
					b0 = Convert.ToUInt16(second[0].Substring(3),16);
					temp = second[2].Substring(3);
					b1 = Convert.ToUInt16(temp.Substring(0,6),16);

					Console.WriteLine("C Hex values "+b0+" "+b1);
					
					bytes0 = BitConverter.GetBytes(b0);
					bytes1 = BitConverter.GetBytes(b1);
					
					EQ2_DEFINES[offset+6] = bytes0[1];
					EQ2_DEFINES[offset+7] = bytes0[0];
					EQ2_DEFINES[offset+8] = bytes1[1];
					EQ2_DEFINES[offset+9] = bytes1[0];
					
					offset+=10;
					Console.WriteLine("C byte values "+bytes0[1]+" "+bytes0[0]+" "+bytes1[1]+" "+bytes1[0]);
					
				}				
				success = true;
			}
			catch(IOException)
			{
				success = false;							
			}
			catch(Exception)
			{
				return false;
			}
			return success;
		}

		/// <summary>
		/// Sends five packets in a fixed order, pausing 200 ms after each of the first four. The
		/// first failed write returns false and the remaining packets are not sent. The three file
		/// arguments are not read here; only the arrays are.
		/// </summary>
		public bool WriteCodecs(String configFile, String eq1File, String eq2File)
		{
			bool success = false;
			String	packet = "";
			byte[] writebuffer = null;
			
			packet+="B2403301";
			for(int i=0;i<CODEC_DEFINES.Length-23;i++)
			{
				// {0:x02} writes at least two lowercase hex digits, so each value up to 0xFF adds
				// exactly one byte to the packet.
				packet+=String.Format("{0:x02}",CODEC_DEFINES[i]);
			}
			writebuffer = Utils.HexStringToByteArray(packet);
			success = m_usb.WriteRawByteDevice(writebuffer);
			if(success==false) return false;
			Trace.WriteLine("Sent out the first 4 packets");
			Thread.Sleep(200);
			
			packet = "";
			packet+="B21B3302";
			// Picks up at index 59, where the first loop stopped after 82 - 23 = 59 values, and
			// sends the remaining 23.
			for(int i=59;i<CODEC_DEFINES.Length;i++)
			{
				packet+=String.Format("{0:x02}",CODEC_DEFINES[i]);
			}
			writebuffer = Utils.HexStringToByteArray(packet);
			success = m_usb.WriteRawByteDevice(writebuffer);
			if(success==false) return false;
			Trace.WriteLine("Step 2");
			Thread.Sleep(200);

			packet = "";
			packet += "B23534";
			// Each EQ entry already holds a single byte, so every entry adds exactly two hex
			// digits.
			for(int i=0;i<EQ1_DEFINES.Length;i++)
			{
				packet+=String.Format("{0:x02}",EQ1_DEFINES[i]);
			}
			
			writebuffer = Utils.HexStringToByteArray(packet);
			success = m_usb.WriteRawByteDevice(writebuffer);
			if(success==false) return false;
			Trace.WriteLine("Step 3");
			Thread.Sleep(200);
			
			packet = "";
			packet += "B23535";
			for(int i=0;i<EQ2_DEFINES.Length;i++)
			{
				packet+=String.Format("{0:x02}",EQ2_DEFINES[i]);
			}
			writebuffer = Utils.HexStringToByteArray(packet);
			success = m_usb.WriteRawByteDevice(writebuffer);
			if(success==false) return false;
			Trace.WriteLine("Step 4");
			Thread.Sleep(200);
			
			packet = "";
			// This final packet carries no table data, only a fixed command sent after both EQ
			// tables.
			packet+="B20321";
			writebuffer = Utils.HexStringToByteArray(packet);
			success = m_usb.WriteRawByteDevice(writebuffer);
			return success;
		}		
	}		
}
