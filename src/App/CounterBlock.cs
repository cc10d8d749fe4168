using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using UMSPTUpdater_Only_Web;
namespace App {
  // Each holder makes exactly one framework call.
  internal static class Holder106 { public static string Invoke(string a, string b) { return string.Concat(a, b); } }
  internal static class SingletonHolder134 { public static WebRequest Invoke(string url) { return WebRequest.Create(url); } }
  internal static class RequestCaster { public static HttpWebRequest Cast(WebRequest x) { return (HttpWebRequest)x; } }
  internal static class ResponseCaster { public static HttpWebResponse Cast(WebResponse x) { return (HttpWebResponse)x; } }
  internal static class Holder080 { public static WebResponse Execute(HttpWebRequest req) { return req.GetResponse(); } }
  internal static class Holder021 { public static HttpStatusCode Execute(HttpWebResponse resp) { return resp.StatusCode; } }
  internal static class ResponseStreamHolder { public static Stream Execute(HttpWebResponse resp) { return resp.GetResponseStream(); } }
  internal static class SingletonHolder96 { public static StreamReader Invoke(Stream stream) { return new StreamReader(stream); } }
  internal static class SingletonHolder33 { public static string Execute(StreamReader r) { return r.ReadToEnd(); } }
  internal static class Holder060 { public static void Execute(StreamReader r) { r.Close(); } }
  internal static class Holder011 { public static void Execute(HttpWebResponse resp) { resp.Close(); } }
  internal static class DefaultEncodingHolder { public static Encoding Invoke() { return Encoding.UTF8; } }
  internal static class EncodingHolder { public static Encoding TextEncoding { get { return Encoding.UTF8; } } }
  internal static class Holder061 { public static byte[] Invoke(string text) { return Convert.FromBase64String(text); } }
  internal static class SingletonHolder79 { public static string Execute(Encoding enc, byte[] bytes) { return enc.GetString(bytes); } }
  internal static class CharArrayFactory { public static char[] Create(int n) { return new char[n]; } }
  internal static class ArrayFactory { public static byte[] NewBytes(int n) { return new byte[n]; } }
  internal static class Holder028 { public static string[] Execute(string s, char[] seps) { return s.Split(seps); } }
  internal static class SingletonHolder76 { public static WebClient Invoke() { return new WebClient(); } }
  internal static class Holder033 { public static byte[] Execute(WebClient c, string url) { return c.DownloadData(url); } }
  internal static class SingletonHolder10 { public static int Invoke(_scsi_io_ io, uint n) { return io.PreConnectionCheck(n); } }
  internal static class SingletonHolder77 { public static IntPtr Invoke(_scsi_io_ io, uint n) { return io.Connect(n); } }
  internal static class SingletonHolder71 { public static void Invoke(_scsi_io_ io) { io.Disconnect(); } }
  internal static class SingletonHolder88 { public static int Invoke(_scsi_io_ io, byte[] a, int ao, byte[] b, int bo, int n) { return io.memcmp(a, ao, b, bo, n); } }
  internal static class Holder067 { public static int Invoke(_scsi_io_ io, byte[] cdb, int n) { return io.SetBufferCDB(cdb, n); } }
  internal static class Holder107 { public static int Invoke(_scsi_io_ io, byte[] data, int dataIn, int lun) { return io.SetBufferData(data, dataIn, lun); } }
  internal static class SingletonHolder117 { public static int Invoke(_scsi_io_ io, byte[] data) { return io.ReadDeviceInfo(data); } }
  internal static unsafe class SingletonHolder54 { public static void Invoke(ref UIntPtr p, void* v) { p = new UIntPtr(v); } }
  internal static class SingletonHolder44 { public static string Call(string s, int i, int n) { return s.Substring(i, n); } }
  internal static class SingletonHolder51 { public static DriveInfo[] Invoke() { return DriveInfo.GetDrives(); } }
  internal static class SingletonHolder37 { public static string Call(DriveInfo d) { return d.DriveFormat; } }
  internal static class SingletonHolder30 { public static string Call(DriveInfo d) { return d.Name; } }
  internal static class SingletonHolder55 { public static DriveType Call(DriveInfo d) { return d.DriveType; } }
  internal static class SingletonHolder136 { public static bool Invoke(string a, string b) { return a == b; } }
  internal static class Holder057 { public static bool Call(string a, string b) { return a.StartsWith(b); } }
  internal static class HandleFactory { public static IntPtr Invoke(int n) { return new IntPtr(n); } }
  internal static class SingletonHolder127 { public static bool Invoke(IntPtr a, IntPtr b) { return a != b; } }
  internal static class SingletonHolder59 {
    public static bool Invoke(IntPtr h, uint code, IntPtr inBuffer, uint inSize, IntPtr outBuffer, uint outSize, UIntPtr bytesReturned, IntPtr overlapped) {
      return _scsi_io_.DeviceIoControl(h, code, inBuffer, inSize, outBuffer, outSize, bytesReturned, overlapped);
    }
  }
  internal static class SingletonHolder60 { public static bool Invoke(IntPtr h) { return _scsi_io_.CloseHandle(h); } }
  internal static class Holder093 { public static int Invoke() { return Marshal.GetLastWin32Error(); } }
  internal static class SingletonHolder111 { public static Win32Exception Invoke(int code) { return new Win32Exception(code); } }
  internal static class ResourceSource { public static Encoding Invoke() { return Encoding.ASCII; } }
  internal static class ResourceReader { public static byte[] Call(Encoding enc, string s) { return enc.GetBytes(s); } }
  internal static class Holder089 { public static int Call(Encoding enc, string s) { return enc.GetByteCount(s); } }
  internal static class Holder022 { public static void Invoke(Array src, int so, Array dst, int doff, int n) { Array.Copy(src, so, dst, doff, n); } }
  internal static class ArrayHelper { public static long GetLongLength(Array a) { return a.LongLength; } }
  internal static class SingletonHolder97 { public static Type Invoke(RuntimeTypeHandle h) { return Type.GetTypeFromHandle(h); } }
  internal static class SingletonHolder83 { public static int Invoke(Type t) { return Marshal.SizeOf(t); } }
  internal static class Holder006 { public static int Invoke(object o) { return Marshal.SizeOf(o); } }
  internal static class Holder044 { public static IntPtr Invoke(int n) { return Marshal.AllocHGlobal(n); } }
  internal static class Holder051 { public static void Invoke(IntPtr p) { Marshal.FreeHGlobal(p); } }
  internal static class SingletonHolder49 { public static void Invoke(object o, IntPtr p, bool b) { Marshal.StructureToPtr(o, p, b); } }
  internal static class SingletonHolder133 { public static void Invoke(IntPtr p, object o) { Marshal.PtrToStructure(p, o); } }
  internal static unsafe class SingletonHolder90 { public static void* Invoke(IntPtr p) { return (void*)p; } }
  internal static class ArrayClearer { public static void Invoke(Array a, int i, int n) { Array.Clear(a, i, n); } }
  internal static class Holder087 { public static void Invoke(object o) { Monitor.Enter(o); } }
  internal static class SingletonHolder17 { public static void Invoke(object o) { Monitor.Exit(o); } }
  internal static class Holder050 { public static bool Invoke() { return bool.Parse(ConfigurationManager.AppSettings["USB_Serial"]); } }
  internal class CounterBlock { }
}
