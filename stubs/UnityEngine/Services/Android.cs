// Stand-in for Unity's Java bridge (AndroidJavaClass) and the Android app behind it (no Android on
// .NET): every static call is recorded in AndroidDevice.calls and answered by a handler the host or a
// test plugs in, else by the type's default (null, 0, false), as an install without those services
// would; getDataFilesDir answers the save folder, and the app's remote function switches
// (isFuncSwitchOn) answer on. Services answer through UnitySendMessage a frame later.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        readonly string className;

        public AndroidJavaClass(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args) { AndroidDevice.Call(className, methodName, args); }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            object answer = AndroidDevice.Call(className, methodName, args);
            if (answer == null) return default(T);
            return answer is T t ? t : (T)System.Convert.ChangeType(answer, typeof(T));
        }
    }

    public static class AndroidDevice
    {
        static readonly Dictionary<string, Func<object[], object>> handlers = new Dictionary<string, Func<object[], object>>();
        public static readonly List<string> calls = new List<string>();
        static readonly List<Action> services = new List<Action>();

        static AndroidDevice()
        {
            EngineLoop.Resetting += () =>
            {
                handlers.Clear();
                calls.Clear();
                foreach (Action install in services) install();
            };
        }

        // A device-side service (billing, video, sign-in...) plugs its handlers in here; they are
        // plugged in again after every reset.
        public static void AddService(Action install)
        {
            services.Add(install);
            install();
        }

        public static void Handle(string className, string method, Func<object[], object> answer)
        {
            handlers[className + "." + method] = answer;
        }

        public static void UnitySendMessage(string objectName, string method, string message)
        {
            EngineLoop.Later(() => GameObject.Find(objectName)?.SendMessage(method, message, SendMessageOptions.DontRequireReceiver));
        }

        internal static object Call(string className, string method, object[] args)
        {
            string key = className + "." + method;
            calls.Add(key);
            if (handlers.TryGetValue(key, out Func<object[], object> answer)) return answer(args);
            if (method == "isFuncSwitchOn") return true;
            return method == "getDataFilesDir" ? Application.persistentDataPath : null;
        }
    }
}
