using UnityEngine;

// Added by MLevel to the loading splash.
public class SCTrackMainCamera : MonoBehaviour{
}
