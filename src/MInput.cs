using UnityEngine;

// The menu's input, on the controller's own object: MLevel turns it on in the menu and the
// overlays and off in the levels.
public class MInput : MonoBehaviour{
}
