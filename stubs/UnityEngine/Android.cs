// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaProxy): off Android there is no Java, so calls do nothing.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public void Call(string methodName, params object[] args)
        {
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => typeof(ReturnType) == typeof(AndroidJavaObject) ? (ReturnType)(object)new AndroidJavaObject() : default;
    }

    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface)
        {
        }
    }
}
