/// <summary>
/// Holds the one T, made on first use of Instance.
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T m_Instance;

    //__________________________________________________________________________
    public static T Instance
    {
        get
        {
            if (null == m_Instance)
            {
                m_Instance = new T();
            }
            return m_Instance;
        }
    }
}
