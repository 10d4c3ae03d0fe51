using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using EDLClassLib;

namespace NorraNix
{
  /// <summary>
  /// Thin managed wrapper over the native driver. Init starts the driver and a 500 ms timer that
  /// calls its Update routine, and Shutdown stops the timer and then the driver.
  /// </summary>
  public class CommsLib : IDisposable
  {
    //================================================================================
    private static int ticking = 0;
    /// <summary>
    /// Created by Init and disposed by Shutdown or Dispose.
    /// </summary>
    private Timer timer;
    // Use StringBuilder in wrapper by ref - not array, grows for incoming data, but eventually constant size for efficinecy
    private StringBuilder receiveBuf;
    //================================================================================
    public CommsLib()
    {
    }
    //================================================================================
    public void Dispose()
    {
      Dispose(true);
      // Dispose(bool) is virtual, so subclasses can add their own cleanup to the same path.
      GC.SuppressFinalize(this);
    }
    //================================================================================
    protected virtual void Dispose(bool disposing)
    {
      // Only the managed timer is released here. The native driver is shut down only through
      // Shutdown.
      if (disposing)
      {
        // Null when Init was never called or failed before the timer was created.
        if (timer != null) timer.Dispose();
      }
    }
    //================================================================================
    public bool Init()
    {
      try
      {
        // The driver reports failure with 0. Throwing lands in the catch below, so Init returns
        // false and neither the buffer nor the timer is created.
        if (NativeMethods.NetToolDLL_Init() == 0)
          throw new EDLClassLib.MyException("CommsLib: Init failed");

        // 64 * 1024 = 65536 characters of initial capacity.
        receiveBuf = new StringBuilder(64 * 1024);
        GC.KeepAlive(receiveBuf);

        // The flag is static and shared by every instance. A value left true would make Tick skip
        // every update, so it is reset before the timer starts.
        NorraNix.CommsLib.ticking = 0;
        // Period in milliseconds. It is used both as the first due time and as the repeat
        // interval, so ticks come at 500, 1000, 1500 ms and so on.
        Int32 interval = (Int32)Math.Round(500.0);
        // Will this cause unexpected C++ re-entrant behaviour ?? should be OK since this is just read-only status on open sockets
        timer = new Timer(new TimerCallback(Tick), null, interval, interval);
        // The field keeps the timer referenced. A System.Threading.Timer with no live reference
        // can be collected and stop firing.
        GC.KeepAlive(timer);
      }
      catch { return false; }

      return true;
    }
    //================================================================================
    public bool Shutdown()
    {
      try
      {
        // The timer is stopped, and a running Update waited for, before the driver is shut
        // down, so no Update runs in a driver being torn down. If Init never created the timer,
        // this throws, the method returns false, and the driver shutdown is not called.
        using (ManualResetEvent ticksDone = new ManualResetEvent(false))
        {
          timer.Dispose(ticksDone);
          ticksDone.WaitOne();
        }
        NativeMethods.NetToolDLL_Shutdown();
      }
      catch { return false; }

      return true;
    }
    //================================================================================
    public int OpenChannel(int channel, string IP, int port)
    {
      // The IP is passed as an ANSI C string, and the driver's return code is handed back
      // unchanged for the caller to interpret.
      return NativeMethods.NetToolDLL_OpenChannel(channel, IP, port);
    }
    //================================================================================
    public void CloseChannel(int channel)
    {
      NativeMethods.NetToolDLL_CloseChannel(channel);
    }
    //================================================================================
    public int IsChannelActive(int channel)
    {
      return NativeMethods.NetToolDLL_IsChannelActive(channel);
    }
    //================================================================================
    public int ChannelWrite(int channel, string text)
    {
      // The text is marshaled as an ANSI C string. With BestFitMapping off and
      // ThrowOnUnmappableChar on, a character missing from the ANSI code page throws instead of
      // being silently replaced.
      return (NativeMethods.NetToolDLL_ChannelWrite(channel, text));
    }
    //================================================================================
    public int ChannelRead(int channel, StringBuilder recBuf)
    {
      // The driver is told it may write up to recBuf.Capacity characters. The caller therefore
      // sets the read limit through the builder's capacity: one created with capacity 65536 allows
      // 65536, while a default builder allows only 16.
      return (NativeMethods.NetToolDLL_ChannelRead(channel, recBuf, recBuf.Capacity));
    }
    //================================================================================
    public int GetChannelPendingWrites(int channel)
    {
      return (NativeMethods.NetToolDLL_GetChannelPendingWrites(channel));
    }
    //================================================================================
    public int GetChannelPendingReads(int channel)
    {
      return (NativeMethods.NetToolDLL_GetChannelPendingReads(channel));
    }
    //================================================================================
    public void FlushChannelPendingWrites(int channel)
    {
      NativeMethods.NetToolDLL_FlushChannelPendingWrites(channel);
    }
    //================================================================================
    public void FlushChannelPendingReads(int channel)
    {
      NativeMethods.NetToolDLL_FlushChannelPendingReads(channel);
    }
    //##############################################################################
    // Handler for calling the "Update" function in the driver once per app
    //##############################################################################
    private static void Tick(object data)
    {
      // The single update method should only be called from one thread, not from any UI dispatch thread
      // Tested and set in one step before calling the driver. System.Threading.Timer callbacks
      // run on thread-pool threads and can overlap, so a tick that fires while Update is still
      // running sees 1 and skips that round rather than entering the driver again.
      if (Interlocked.CompareExchange(ref NorraNix.CommsLib.ticking, 1, 0) == 0)
      {
        try
        {
          // Runs on a thread-pool thread every 500 ms, never on the WPF dispatcher thread.
          NativeMethods.NetToolDLL_Update();
        }
        catch
        {
          // Any exception from the driver update is treated as fatal for the whole app, not
          // retried on the next tick.
          Terminate();
        }
        // Reached on both the success and the catch path, so the flag never stays set after a
        // tick.
        NorraNix.CommsLib.ticking = 0;
      }
    }
    /// <summary>
    /// Warns, then shuts the app down on its UI thread, the only thread Shutdown may run on.
    /// </summary>
    private static void Terminate()
    {
      MyUtils.WarningDialog("Exception during CommsLib Tick - App will now terminate");
      System.Windows.Application app = System.Windows.Application.Current;
      app.Dispatcher.BeginInvoke(new Action(() => app.Shutdown(1)));	// Care: 1, ie not the recommended 0 for exit code :P
    }
    //##############################################################################
    private class NativeMethods
    {
      //============================================================================
      // DLL interface methods
      //============================================================================
      // MONITORING_API_EXPORT int NetToolDLL_Init();
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern Int32 NetToolDLL_Init();
      // MONITORING_API_EXPORT void NetToolDLL_Shutdown();
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern void NetToolDLL_Shutdown();
      // MONITORING_API_EXPORT void NetToolDLL_Update();
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern void NetToolDLL_Update();
      //
      // MONITORING_API_EXPORT int NetToolDLL_OpenChannel(int channel, const char* pIP, int port);
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern Int32 NetToolDLL_OpenChannel(Int32 channel, [MarshalAs(UnmanagedType.LPStr)] string pIP, Int32 port);
      // MONITORING_API_EXPORT int NetToolDLL_OpenLocalChannel(int channel, int port);
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern Int32 NetToolDLL_OpenLocalChannel(Int32 channel, Int32 port);
      // MONITORING_API_EXPORT int NetToolDLL_CloseChannel(int channel);
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern Int32 NetToolDLL_CloseChannel(Int32 channel);
      // MONITORING_API_EXPORT int NetToolDLL_IsChannelActive(int channel);
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern Int32 NetToolDLL_IsChannelActive(Int32 channel);
      // MONITORING_API_EXPORT int NetToolDLL_GetChannelStatus(int channel, char* pOutText, int pOutTextCapacity);
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern Int32 NetToolDLL_GetChannelStatus(Int32 channel, [MarshalAs(UnmanagedType.LPStr)] StringBuilder pOutText, Int32 pOutTextCapacity);
      //
      // MONITORING_API_EXPORT int NetToolDLL_ChannelWrite(int channel, const char* pText);
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern Int32 NetToolDLL_ChannelWrite(Int32 channel, [MarshalAs(UnmanagedType.LPStr)] string pText);
      // MONITORING_API_EXPORT int NetToolDLL_ChannelRead(int channel, char* pOutText, int pOutTextCapacity);
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern Int32 NetToolDLL_ChannelRead(Int32 channel, [MarshalAs(UnmanagedType.LPStr)] StringBuilder pOutText, Int32 pOutTextCapacity);
      // MONITORING_API_EXPORT int NetToolDLL_GetChannelPendingWrites(int channel);
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern Int32 NetToolDLL_GetChannelPendingWrites(Int32 channel);
      // MONITORING_API_EXPORT int NetToolDLL_GetChannelPendingReads(int channel);
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern Int32 NetToolDLL_GetChannelPendingReads(Int32 channel);
      // MONITORING_API_EXPORT void NetToolDLL_FlushChannelPendingWrites(int channel);
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern void NetToolDLL_FlushChannelPendingWrites(Int32 channel);
      // MONITORING_API_EXPORT void NetToolDLL_FlushChannelPendingReads(int channel);
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern void NetToolDLL_FlushChannelPendingReads(Int32 channel);
      //
      // MONITORING_API_EXPORT void NetToolDLL_EnableChannelTTY(int channel, int bEnabled);
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern void NetToolDLL_EnableChannelTTY(Int32 channel, Int32 bEnabled);
      // MONITORING_API_EXPORT int NetToolDLL_IsChannelTTYEnabled(int channel);
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern Int32 NetToolDLL_IsChannelTTYEnabled(Int32 channel);
      // MONITORING_API_EXPORT int NetToolDLL_ReadChannelTTY(int channel, int pRetType, char* pOutText, int pOutTextCapacity);
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern Int32 NetToolDLL_ReadChannelTTY(Int32 channel, Int32 pRetType, [MarshalAs(UnmanagedType.LPStr)] StringBuilder pOutText, Int32 pOutTextCapacity);
      // MONITORING_API_EXPORT int NetToolDLL_GetReadChannelTTYSize(int channel);
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern Int32 NetToolDLL_GetReadChannelTTYSize(Int32 channel);
      // MONITORING_API_EXPORT int NetToolDLL_GetPendingChannelTTYCount(int channel);
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern Int32 NetToolDLL_GetPendingChannelTTYCount(Int32 channel);
      // MONITORING_API_EXPORT void NetToolDLL_FlushChannelTTY(int channel);
      [DllImport("x:\\EngineXT\\Utils\\Utility_NetworkTestToolDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      public static extern void NetToolDLL_FlushChannelTTY(Int32 channel);
    }
  }
}
