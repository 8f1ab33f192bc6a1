/*
 * Checks how AudioCodecs turns loaded files into HID reports, using temporary files built by
 * Config and EQ and the recording link's Reports list. Files are loaded with WriteAudioConfig,
 * WriteEQ1 and WriteEQ2, then WriteCodecs(null, null, null) sends the stored data, and each test
 * compares the recorded byte arrays with a header plus the expected payload.
 */
using System;
using System.IO;
using System.Linq;
using CopTraxII;
using CopTraxIIUtils;
using Xunit;

public class AudioCodecsTests
{
	/// <summary>
	/// xUnit builds a new test class instance per test, so each test starts with an empty Reports
	/// list.
	/// </summary>
	GenericUSBHIDLibrary usb = new GenericUSBHIDLibrary();

	static String Write(String text)
	{
		String path = Path.GetTempFileName();
		File.WriteAllText(path, text);
		return path;
	}

	// Register i holds i+1, but register 5 is null.
	static String Config(String header)
	{
		String text = header+"\r\n[Main]\r\n[Control Registers]\r\n";
		// For example i=10 writes "R10\t0x0B", and register 5 reads "null", which the reports are
		// expected to carry as 0.
		for(int i=0;i<82;i++) text += "R"+i+"\t"+(i==5 ? "null" : "0x"+(i+1).ToString("X2"))+"\r\n";
		return Write(text);
	}

	// Value n of the 25 (5 bands of K, K1, K2, C1, C2) is high byte seed+n, low byte n.
	static String EQ(int seed)
	{
		String text = "EQ\r\n";
		// With seed 0x80 and n=3, v gives 0x8303, so its high byte is 0x83 and its low byte 0x03.
		Func<int,int> v = n => ((seed+n)<<8)|n;
		for(int b=0;b<5;b++) text += String.Format("B{0} K = 0x{1:X4} , K1=0x{2:X4} , K2=0x{3:X4}\r\nB{0} C1=0x{4:X4} , C2=0x{5:X4}\r\n\r\n", b+1, v(b*5), v(b*5+1), v(b*5+2), v(b*5+3), v(b*5+4));
		return Write(text);
	}

	static byte[] EQBytes(int seed)
	{
		// Expects each value as high byte then low byte, giving 50 bytes for the 25 values.
		return Enumerable.Range(0,25).SelectMany(n => new byte[] { (byte)(seed+n), (byte)n }).ToArray();
	}

	static byte[] Join(byte[] head, byte[] tail)
	{
		return head.Concat(tail).ToArray();
	}

	[Fact]
	public void RegistersGoIntoTheFirstTwoReports()
	{
		AudioCodecs codecs = new AudioCodecs(usb);
		Assert.True(codecs.WriteAudioConfig(Config("; MAX98089 EVKIT Software Configuration File")));
		codecs.WriteCodecs(null, null, null);
		byte[] registers = Enumerable.Range(0,82).Select(i => (byte)(i==5 ? 0 : i+1)).ToArray();
		// The 82 registers split into 59 in the first report and the remaining 23 in the second.
		Assert.Equal(Join(new byte[] { 0xB2, 0x40, 0x33, 0x01 }, registers.Take(59).ToArray()), usb.Reports[0]);
		Assert.Equal(Join(new byte[] { 0xB2, 0x1B, 0x33, 0x02 }, registers.Skip(59).ToArray()), usb.Reports[1]);
	}

	[Fact]
	public void WrongHeaderGivesFalse()
	{
		Assert.False(new AudioCodecs(usb).WriteAudioConfig(Config("; Some Other Configuration File")));
	}

	[Fact]
	public void EQBandsGoIntoReportsThreeAndFour()
	{
		AudioCodecs codecs = new AudioCodecs(usb);
		Assert.True(codecs.WriteEQ1(EQ(0x80)));
		Assert.True(codecs.WriteEQ2(EQ(0x40)));
		codecs.WriteCodecs(null, null, null);
		Assert.Equal(Join(new byte[] { 0xB2, 0x35, 0x34 }, EQBytes(0x80)), usb.Reports[2]);
		Assert.Equal(Join(new byte[] { 0xB2, 0x35, 0x35 }, EQBytes(0x40)), usb.Reports[3]);
	}

	[Fact]
	public void WriteCodecsSendsFiveReportsOnTheLinkSetLast()
	{
		AudioCodecs codecs = new AudioCodecs(new GenericUSBHIDLibrary());
		// The reports must land on the link set last, not on the one given to the constructor.
		codecs.SetUSB(usb);
		Assert.True(codecs.WriteCodecs(null, null, null));
		Assert.Equal(5, usb.Reports.Count);
		Assert.Equal(new byte[] { 0xB2, 0x03, 0x21 }, usb.Reports[4]);
	}

	[Fact]
	public void WriteCodecsStopsAtAFailedReport()
	{
		// The third write fails, and only three recorded reports show that nothing is sent after
		// it.
		usb.FailedReport = 2;
		Assert.False(new AudioCodecs(usb).WriteCodecs(null, null, null));
		Assert.Equal(3, usb.Reports.Count);
	}
}
