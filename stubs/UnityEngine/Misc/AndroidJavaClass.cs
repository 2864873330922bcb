// Stand-in for Unity's UnityEngine.AndroidJavaClass: there is no Java VM here, so static calls reach nothing and return the type's default.
namespace UnityEngine
{
    public class AndroidJavaClass : System.IDisposable
    {
        readonly string m_ClassName;

        public AndroidJavaClass(string className)
        {
            m_ClassName = className;
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return default(ReturnType);
        }

        public void Dispose()
        {
        }
    }
}
