/// <summary>
/// Lazily creates one shared T on the first read of Instance. Double-checked locking on a static
/// lock ensures concurrent first reads create only one instance. T needs a public parameterless
/// constructor.
/// </summary>
public class Singleton<T> where T : new()
{
    private static T instance = default(T);
    private static readonly object objlock = new object();

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                lock (objlock)
                {
                    if (instance == null)
                    {
                        instance = new T();
                    }
                }
            }

            return instance;
        }
    }
}
