using UnityEngine;

public class CMonoBehaviour : MonoBehaviour {


    /// <summary>
    /// Destroies only if game object exist.
    /// </summary>
    /// <param name="objTransform">Object transform.</param>
    public void DestroyIfExist(Transform objTransform)
    {
        // Unity's null check also treats an already destroyed object as null.
        if (objTransform != null)
        {
            Destroy(objTransform.gameObject);
        }
    }
}
