// Stand-in for the caller-ID driver CIDR (a native caller-ID device on a serial port): reports a
// device that is present and keeps the registered callback; no call ever comes in here.
public static class CIDR
{
    public delegate void Callback(int line, string msg);

    private static Callback registered;

    public static bool CIDR_GetInfo(out string status, out int comport)
    {
        status = "OK";
        comport = 0;
        return true;
    }

    public static void CIDR_RegisterEvent(Callback callback, int lines)
    {
        registered = callback;
    }
}
