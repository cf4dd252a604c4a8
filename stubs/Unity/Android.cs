// Stand-in for the Android side: AndroidJavaObject / AndroidJavaClass call into small C#
// stand-ins registered under Java class names. The phone is a device, so ControlManager prints
// each call and, where the scripts wait for an answer, answers on a later frame by SendMessage to
// the NativeHelperCallBack object; android.hardware.Camera and java.lang.String serve the flash.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;
using UnityEngine;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly object target;

        public AndroidJavaObject(string className, params object[] args) { target = AndroidStandIns.Create(className, args); }
        internal AndroidJavaObject(object target) { this.target = target; }

        public void Call(string methodName, params object[] args) { AndroidStandIns.Invoke(target, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Convert<T>(AndroidStandIns.Invoke(target, methodName, args)); }
        public void CallStatic(string methodName, params object[] args) { AndroidStandIns.Invoke(target, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Convert<T>(AndroidStandIns.Invoke(target, methodName, args)); }
        /// <summary>
        /// Does nothing in this stub. Unity's Dispose releases the Java reference the object holds.
        /// </summary>
        public void Dispose() { }

        static T Convert<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return value == null ? default(T) : (T)(object)new AndroidJavaObject(value);
            return value is T t ? t : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// Constructs an instance through the registered factory. Unity's AndroidJavaClass only
        /// refers to the Java class and constructs no object.
        /// </summary>
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityStandIn
{
    public static class AndroidStandIns
    {
        static readonly Dictionary<string, Func<object[], object>> classes = new Dictionary<string, Func<object[], object>>();

        /// <summary>Registers a stand-in under a Java class name.</summary>
        public static void Register(string javaClass, Func<object[], object> create) { classes[javaClass] = create; }

        static AndroidStandIns() { Reset(); }

        internal static void Reset()
        {
            CameraDevice.AppliedFlashMode = "off";
            Register("android.hardware.Camera", a => new CameraClass());
            Register("java.lang.String", a => new JavaString { value = (string)a[0] });
            ControlManager.Calls.Clear();
        }

        internal static object Create(string className, object[] args)
        {
            if (!classes.TryGetValue(className, out var create)) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            return create(args);
        }

        internal static object Invoke(object target, string methodName, object[] args)
        {
            args = (args ?? new object[0]).Select(a => a is AndroidJavaObject j ? j.target : a).ToArray();
            // Methods are matched by name and argument count alone. Unity picks a Java method
            // through a JNI signature built from the argument types.
            var method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName);
            return method.Invoke(target, args);
        }
    }

    public sealed class JavaString { public string value; }

    public sealed class CameraClass
    {
        public CameraDevice open() { Console.WriteLine("[phone] Camera.open"); return new CameraDevice(); }
    }

    /// <summary>The camera: setParameters applies the flash mode of the parameters it is given.</summary>
    public sealed class CameraDevice
    {
        readonly CameraParameters parameters = new CameraParameters();
        public static string AppliedFlashMode = "off";
        public void startPreview() { }
        public CameraParameters getParameters() { return parameters; }
        public void setParameters(CameraParameters p)
        {
            AppliedFlashMode = p.mode;
            Console.WriteLine("[phone] flash " + AppliedFlashMode);
        }
        public void release() { AppliedFlashMode = "off"; }
    }

    public sealed class CameraParameters
    {
        internal string mode = "off";
        public string getFlashMode() { return mode; }
        public void setFlashMode(JavaString m) { mode = m.value; }
    }

    /// <summary>
    /// The app's ControlManager: prints each call; WeChat code, share, device info, videos and the
    /// ten-seconds dialog answer on a later frame, as the phone would.
    /// </summary>
    public sealed class ControlManager
    {
        public static readonly List<string> Calls = new List<string>();
        static int codes;
        const string Callback = "NativeHelperCallBack";

        static bool Called(string name, params object[] args)
        {
            string line = name + "(" + string.Join(", ", args) + ")";
            Calls.Add(line);
            Console.WriteLine("[phone] " + line);
            return true;
        }

        public bool getWeChatCode(string appId)
        {
            Host.PostMessage(Callback, "getWeChatCodeCallBack", "wxcode" + (++codes));
            return Called("getWeChatCode", appId);
        }
        public bool shareToChat(string url, string title, string content, string icon)
        {
            Host.PostMessage(Callback, "shareToChatCallBack", "");
            return Called("shareToChat", url, title, content, icon);
        }
        public bool getDeviceInfo()
        {
            Host.PostMessage(Callback, "getDeviceInfoCallBack",
                "{\"imei\":\"860000000000001\",\"mac\":\"02:00:00:00:00:01\",\"oaid\":\"oaid-0001\",\"andriodId\":\"a1b2c3d4e5f60718\"}");
            return Called("getDeviceInfo");
        }
        public bool showRewardVideo()
        {
            Host.PostMessage(Callback, "showVideoCallBack", "success");
            return Called("showRewardVideo");
        }
        public bool showFullScreenVideo()
        {
            Host.PostMessage(Callback, "showVideoCallBack", "success");
            return Called("showFullScreenVideo");
        }
        public bool showTenSecondsDialog(int maxS, int swS, int type)
        {
            Host.PostMessage(Callback, "overTenSecondsDialog", "success");
            return Called("showTenSecondsDialog", maxS, swS, type);
        }
        public bool reportDeviceInfo(string uid) { return Called("reportDeviceInfo", uid); }
        public bool requestPermission() { return Called("requestPermission"); }
        public bool requestAdInit() { return Called("requestAdInit"); }
        public bool showInsertVideo() { return Called("showInsertVideo"); }
        public bool showBanner(bool isShow) { return Called("showBanner", isShow); }
        public bool showInteractiveAD(string imgUrl, string jumpUrl) { return Called("showInteractiveAD", imgUrl, jumpUrl); }
    }
}
