using System;
using CopTraxII;
using CopTraxIIUtils;

namespace Example
{
	class Program
	{
		// Plays the CopTrax II program: reads the register configuration, EQ1 and EQ2 files and sends them to the trigger box stand-in.
		static int Main(String[] args)
		{
			GenericUSBHIDLibrary usb = new GenericUSBHIDLibrary();
			AudioCodecs codecs = new AudioCodecs(usb);
			String[] names = { "register configuration", "EQ1", "EQ2" };
			Func<String,bool>[] reads = { codecs.WriteAudioConfig, codecs.WriteEQ1, codecs.WriteEQ2 };
			// Needs at least three arguments, in the order of names; a missing one throws
			// IndexOutOfRangeException when the loop reaches it.
			for(int i=0;i<3;i++)
			{
				if(!reads[i](args[i]))
				{
					Console.WriteLine("Could not read the "+names[i]+" file "+args[i]);
					return 1;
				}
			}
			Console.WriteLine("WriteCodecs returned "+codecs.WriteCodecs(args[0], args[1], args[2]));
			foreach(byte[] report in usb.Reports) Console.WriteLine(BitConverter.ToString(report));
			return 0;
		}
	}
}
