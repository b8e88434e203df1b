// Stand-in for the mobile-services plug-in (SA_Singleton): plain working replacement, not the plug-in's code.

public abstract class SA_Singleton<T> where T : class, new()
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
                s_instance = new T();
            return s_instance;
        }
    }
}
