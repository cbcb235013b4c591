using System.Collections.Generic;

/// <summary>
/// This class is used to store scene objects and improve system performance
/// </summary>
public class SceneObjectPool<T0, T1> where T0 : class, new()
{
    // Singleton
    static T0 instance;
    public static T0 Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new T0();
            }
            return instance;
        }
    }

    // Object caches
    public List<T1> cache = new List<T1>();
    public List<T1> all = new List<T1>();

    public virtual void Recycle(T1 sceneObject)
    {

    }

    public virtual void Clear()
    {
        instance = null;
    }
}
