// Stand-in for Unity's UnityEngine.AndroidJavaObject / AndroidJavaClass: there is no Java VM here; calls do nothing and return blank objects or defaults.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal AndroidJavaObject()
        {
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return Blank<ReturnType>();
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return Blank<FieldType>();
        }

        // A Java object result is a blank AndroidJavaObject; any other result is the type's default.
        static T Blank<T>()
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
