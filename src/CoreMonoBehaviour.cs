using UnityEngine;

public abstract class CoreMonoBehaviour : MonoBehaviour
{
    protected Transform MyTransform;
    protected GameObject MyGameObject;
    protected bool StartExecuted = false;

	// my own stuff for easy access

	protected virtual void Awake()
	{
		// Subclasses that override Awake must call base.Awake, or these cached references stay
		// null.
		SetMyTransform();
		SetMyGameObject();
	}

    /*
     * called on the frame when a script is enabled just before
     * any of the Update methods is called the first time
     */
    protected virtual void Start()
    {
        // Lets subclasses tell whether Start has run yet.
        StartExecuted = true;
    }

	protected virtual void SetMyTransform()
	{
		MyTransform = transform;
	}

	protected virtual void SetMyGameObject()
	{
		MyGameObject = gameObject;
	}
}
