using System.Collections.Generic;

/// <summary>
/// This class is used to store scene objects and improve system performance
/// </summary>
public class SceneObjectPool<TPool, TObject> where TPool : class, new()
{
    // Singleton
    static TPool instance;
    /// <summary>
    /// Created on first access and again after Clear.
    /// </summary>
    public static TPool Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new TPool();
            }
            return instance;
        }
    }

    // Object caches
    public List<TObject> cache = new List<TObject>();
    /// <summary>
    /// all holds every instance created, active or cached. cache holds only recycled ones.
    /// </summary>
    public List<TObject> all = new List<TObject>();

    public virtual void Recycle(TObject sceneObject)
    {

    }

    public virtual void Clear()
    {
        // Subclasses destroy their objects before calling this.
        instance = null;
    }
}
