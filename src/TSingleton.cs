/// <summary>
/// T Singleton.
/// 该类不是线程安全的，不要考虑在多线程环境下使用。 
/// </summary>
public class TSingleton<T> where T : class, new()
{
    private static T s_instance;

    /// <summary>
    /// Creates the instance on first read, the same as GetInstance.
    /// </summary>
    public static T instance { get { if (s_instance == null) CreateInstance(); return s_instance; } }

    public static void CreateInstance()
    {
        if (s_instance == null)
        {
            s_instance = new T();
            // This is true only when T derives from TSingleton<T>; other classes are created
            // without an Init call.
            if (s_instance is TSingleton<T>)
            {
                (s_instance as TSingleton<T>).Init();
            }
        }
    }

    public static void DestroyInstance()
    {
        if (s_instance != null)
        {
            if (s_instance is TSingleton<T>)
            {
                (s_instance as TSingleton<T>).Dispose();
            }
            // After this, the next read of instance creates a fresh object and calls Init again.
            s_instance = null;
        }
    }

    public static T GetInstance()
    {
        if (s_instance == null)
        {
            CreateInstance();
        }
        return s_instance;
    }

    public static bool HasInstance()
    {
        // Checks without creating, unlike instance and GetInstance.
        return (s_instance == null) ? false : true;
    }

    public virtual void Init()
    {
    }

    public virtual void Update(float deltaTime)
    {
    }

    public virtual void Dispose()
    {
    }
}
