using UnityEngine;

// base class of other managers
public abstract class Manager : MonoBehaviour
{
    // record manager instance
    protected static Manager _instance;
    /// <summary>
    /// Holds whichever manager ran Start most recently; subclasses cast it to their own type.
    /// </summary>
    public static Manager instance
    {
        get { return _instance; }
    }


    #region            life cycle

    // set manager instance
    protected virtual void Start()
    {
        // The last manager whose Start runs becomes the shared instance. It is not cleared when
        // that manager is destroyed.
        _instance = this;
    }

    // enpty method for overriding
    protected virtual void Update()
    {
    }
    #endregion
}
