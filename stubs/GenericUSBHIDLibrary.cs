// Stand-in for the USB HID link to the CopTrax II trigger box, a device these machines lack.
// It keeps every report it is written, in order, in Reports, and reports each write as sent,
// except the one numbered FailedReport (counting from 0), which it reports as failed.
using System.Collections.Generic;

namespace CopTraxII
{
	public class GenericUSBHIDLibrary
	{
		public List<byte[]> Reports = new List<byte[]>();
		public int FailedReport = -1;

		public bool WriteRawByteDevice(byte[] report)
		{
			Reports.Add(report);
			return Reports.Count-1!=FailedReport;
		}
	}
}
