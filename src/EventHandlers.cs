/*
 * Declares internal delegate types that take one bus event-args object, or take nothing.
 */
using BELROREL.ServiceBus.Controller;

internal delegate void _MessageDelegate(EventArgs_BUSMessage arg);
internal delegate void _BLOBDelegate(EventArgs_BUSBLOB arg);
internal delegate void _ErrorDelegate(EventArgs_BUSError arg);
internal delegate void _VoidVoidDelegate();
