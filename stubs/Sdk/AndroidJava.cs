// Stands in for Unity's Android Java bridge (AndroidJavaClass/AndroidJavaObject): there is no Android here, so no Java method answers.
namespace UnityEngine
{
    public class AndroidJavaObject : System.IDisposable
    {
        public readonly string className;

        public AndroidJavaObject(string className)
        {
            this.className = className;
        }

        /// <summary>A static object field gives a stand-in object; any other field its default.</summary>
        public T GetStatic<T>(string fieldName)
        {
            object value = typeof(T) == typeof(AndroidJavaObject) ? new AndroidJavaObject(className + "." + fieldName) : null;
            return value == null ? default(T) : (T)value;
        }

        /// <summary>No Java method runs: the answer is the type's default (null for a string).</summary>
        public T Call<T>(string methodName, params object[] args)
        {
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
