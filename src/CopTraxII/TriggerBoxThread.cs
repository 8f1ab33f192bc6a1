/*
 * Gives subclasses a protected GenericUSBHIDLibrary field, the class's only member.
 */
namespace CopTraxII
{
	public class TriggerBoxThread
	{
		protected GenericUSBHIDLibrary m_usb;
	}
}
