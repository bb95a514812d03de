using UnityEngine;

/// <summary>
/// Base of the three screen controllers (home, level select, play). Subclasses override Awake and
/// Start and call the base versions.
/// </summary>
public class BaseController : MonoBehaviour
{
	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}
}
