using UnityEngine;

// The menu scene's controller, on "!!!MenuController": MLevel keeps its state while the menu is
// left and puts it back on return.
public class SCMenuController : MonoBehaviour{
	public MenuState currentState;
	public MenuState previosState;
	public int currentLevelPack;
	public int currentLevelPage;
}
