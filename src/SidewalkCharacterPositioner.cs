/*
 * Keeps an ordered list of characters standing on a sidewalk, gives each an evenly spaced slot
 * centred on the sidewalk surface, and walks them in or out of view when a named button event
 * toggles the sidewalk view. AddCharacter and RemoveCharacter keep the list sorted by world x and
 * recompute the slots, and while the view is on they also start characters walking, with a short
 * hop tween for a newly added one. EnterSidewalk and LeaveSidewalk decide each character's side by
 * comparing its position with the main camera's x, and they start looping footstep clips on the
 * nearest character on each side.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class SidewalkCharacterPositioner : MonoBehaviour
{

    public SidewalkSurface SidewalkSurface;
    private DraggableSidewalk draggableSidewalk;

	public List<Character> CharactersOnSidewalk {
		get {
			return charactersOnSidewalk;
		}
		set {
			charactersOnSidewalk = value;
		}
	}
	/// <summary>
	/// Starts false, so the first matching button event enters the sidewalk view and the next one
	/// leaves it.
	/// </summary>
	private bool isSidewalkView = false;
	/// <summary>
	/// Running hop tweens, keyed by game object name, so a new tween or a removal can kill the
	/// previous one first.
	/// </summary>
	private Dictionary<string,Sequence> currentAnimations = new Dictionary<string,Sequence> ();
	public float targetPositionSpacing = 3.5f;
	public List<Character> charactersOnSidewalk = new List<Character> ();
	private string buttonEventName = "ToggleSideWalkView";

	void Awake ()
	{
        SidewalkSurface = GameObject.Find("SidewalkSurface").GetComponent<SidewalkSurface>();
	}

	void Start ()
	{
		if(GameObject.Find("Sidewalk") != null)
			draggableSidewalk = GameObject.Find("Sidewalk").GetComponent<DraggableSidewalk> ();
	}

	void OnEnable(){
		this.SubscribeToEvent<Button.ButtonEvent>(OnToggleSideWalk);
	}

	void OnDisable(){
		this.UnsubscribeFromEvent<Button.ButtonEvent>(OnToggleSideWalk);
	}

    private void OnToggleSideWalk(Button.ButtonEvent e)
    {
		// Every button event arrives here, so any event with another name is ignored.
		if(e.Name != buttonEventName)
			return;
		isSidewalkView = !isSidewalkView;

		if (isSidewalkView) {
			EnterSidewalk ();
		} else {
			LeaveSidewalk();
		}
	}

	public void EnterSidewalk ()
	{
		// Must run before the loop below, which reads SidewalkPosition values that
		// ReorganizeCharacters has just reassigned. A scene may have no draggable sidewalk.
		if (draggableSidewalk != null)
			draggableSidewalk.UpdateMinAndMaxPositions (true);

		ReorganizeCharacters ();

		// The first character whose slot lies right of the camera, and the list entry just before
		// it, are the two nearest the camera; they get the footstep sounds.
		Character firstCharacterOnRight = null;
		Character firstCharacterOnLeft = null;

		foreach (Character character in charactersOnSidewalk) {
			Vector3 characterSidewalkGroundPos = SidewalkSurface.transform.TransformPoint (character.SidewalkPosition);
			// This check runs only until a right-side character is found, so later characters
			// don't replace it.
			if (firstCharacterOnRight == null)
			if (characterSidewalkGroundPos.x > Camera.main.transform.position.x) {
				firstCharacterOnRight = character;
				int firstCharacterOnRightIndex = charactersOnSidewalk.IndexOf (firstCharacterOnRight);
				if (firstCharacterOnRightIndex > 0) {
					firstCharacterOnLeft = charactersOnSidewalk [firstCharacterOnRightIndex - 1];
				}
			}

			// A character that isn't already walking is first placed 3 units inside the off-screen
			// start point on the side of the camera where its slot lies, so it walks in from the
			// screen edge.
			if (character.IsWalking == false) {
				if (characterSidewalkGroundPos.x < Camera.main.transform.position.x) {
					character.transform.localPosition = StartPositionLeft () + new Vector3 (3, 0, 0);
				} else {
					character.transform.localPosition = StartPositionRight () - new Vector3 (3, 0, 0);
				}
			} 
			
			character.IsWalking = true;
		}
		// Reached when every slot is left of the camera, so the first list entry stands in for the
		// nearest character on the left.
		if (firstCharacterOnLeft == null && firstCharacterOnRight == null && charactersOnSidewalk.Count > 0) {
			firstCharacterOnLeft = charactersOnSidewalk [0];
		}
		
		if (firstCharacterOnLeft != null) {
			AudioHelper.StopClipWithName ("characterWalkFast", firstCharacterOnLeft.transform);
			AudioHelper.StopClipWithName ("characterWalkSlow", firstCharacterOnLeft.transform);
			
			AudioParams ap = AudioParams.Create ("characterWalkFast", firstCharacterOnLeft.transform);
			ap.maxDistance = 30.0f;
			ap.loop = true;
			AudioManager.Play (ap, false);
		}
		
		if (firstCharacterOnRight != null) {
			AudioHelper.StopClipWithName ("characterWalkFast", firstCharacterOnRight.transform);
			AudioHelper.StopClipWithName ("characterWalkSlow", firstCharacterOnRight.transform);
			
			AudioParams ap = AudioParams.Create ("characterWalkFast", firstCharacterOnRight.transform);
			ap.maxDistance = 30.0f;
			// The lower pitch sets the right-hand footsteps apart from the left-hand ones.
			ap.pitch = 0.85f;
			ap.loop = true;
			AudioManager.Play (ap, false);
		}
		
	}

	public void LeaveSidewalk ()
	{
		Character firstCharacterOnRight = null;
		Character firstCharacterOnLeft = null;

		foreach (Character character in charactersOnSidewalk) {
			if (firstCharacterOnRight == null)
			if (character.transform.position.x > Camera.main.transform.position.x) {
				firstCharacterOnRight = character;
				int firstCharacterOnRightIndex = charactersOnSidewalk.IndexOf (firstCharacterOnRight);
				if (firstCharacterOnRightIndex > 0) {
					firstCharacterOnLeft = charactersOnSidewalk [firstCharacterOnRightIndex - 1];
				}
			}

			// Uses the character's current world x, not its slot, to decide which screen edge it
			// walks off towards.
			if (character.transform.position.x < Camera.main.transform.position.x) {
                character.SetSidewalkPosition(StartPositionLeft(), false); 
			} else {
				character.SetSidewalkPosition(StartPositionRight(), false); 
			}


			character.IsWalking = true;
			
			// Any instrument sound in a held item is stopped, and any radio that has been toggled
			// is toggled back.
			if(character.ItemInLeftHand)
			{
				var instruments1 = character.ItemInLeftHand.GetComponentsInChildren<Instrument>();
				foreach( var instrument in instruments1 ) instrument.stopSound();

				var ts = character.ItemInLeftHand.GetComponentsInChildren<ToggleRadio> ();
				foreach(var t in ts){
					if(t.hasBeenToggled)
						t.ToggleState ();
				}
			}
			
			if(character.ItemInRightHand)
			{
				var instruments2 = character.ItemInRightHand.GetComponentsInChildren<Instrument>();
				foreach( var instrument2 in instruments2 ) instrument2.stopSound();

				var ts = character.ItemInRightHand.GetComponentsInChildren<ToggleRadio> ();
				foreach(var t in ts){
					if(t.hasBeenToggled)
						t.ToggleState ();
				}
			}

		}
		if (firstCharacterOnLeft == null && firstCharacterOnRight == null && charactersOnSidewalk.Count > 0) {
			firstCharacterOnLeft = charactersOnSidewalk [0];
		}
		
		if (firstCharacterOnLeft != null) {
			AudioHelper.StopClipWithName ("characterWalkFast", firstCharacterOnLeft.transform);
			AudioHelper.StopClipWithName ("characterWalkSlow", firstCharacterOnLeft.transform);
			
			AudioParams ap = AudioParams.Create ("characterWalkSlow", firstCharacterOnLeft.transform);
			ap.maxDistance = 20.0f;
			ap.loop = true;
			AudioManager.Play (ap, false);
		}
		
		if (firstCharacterOnRight != null) {
			AudioHelper.StopClipWithName ("characterWalkFast", firstCharacterOnRight.transform);
			AudioHelper.StopClipWithName ("characterWalkSlow", firstCharacterOnRight.transform);
			
			AudioParams ap = AudioParams.Create ("characterWalkSlow", firstCharacterOnRight.transform);
			ap.maxDistance = 20.0f;
			ap.pitch = 0.85f;
			ap.loop = true;
			AudioManager.Play (ap, false);
		}
	}
	
	public void AddCharacter (Character characterToAdd)
	{
		// Removing first prevents duplicates, so re-adding a character only moves it to a new
		// index.
		if (charactersOnSidewalk.Contains (characterToAdd)) {
			charactersOnSidewalk.Remove (characterToAdd);
		}
	
		int newIndex = charactersOnSidewalk.Count;
		Character previousCharacter = null;
		// Finds the first character whose x is at least the new one's; for list x values 0 and 5,
		// adding x = 3 gives index 1, and adding x = 10 leaves the index at Count, which appends
		// it.
		foreach (Character character in charactersOnSidewalk) {
			if (previousCharacter == null) {
				if (characterToAdd.transform.position.x <= character.transform.position.x) {
					newIndex = charactersOnSidewalk.IndexOf (character);
					break;
				}
			}
			
			if (previousCharacter != null) {
				if (characterToAdd.transform.position.x > previousCharacter.transform.position.x)
				if (characterToAdd.transform.position.x <= character.transform.position.x) {
					newIndex = charactersOnSidewalk.IndexOf (character);
					break;
				}
			}
			
			previousCharacter = character;
		}
		
		charactersOnSidewalk.Insert (newIndex, characterToAdd);
		// Slots are recomputed even when the view is off, but walking and the hop only happen
		// while it is on.
		ReorganizeCharacters ();
		if (!isSidewalkView) {
			return;
		}
		
		MakeCharactersWalk (characterToAdd);
		
		Vector3 charPos = characterToAdd.SidewalkPosition;
		if (currentAnimations.ContainsKey (characterToAdd.gameObject.name)) {
			currentAnimations [characterToAdd.gameObject.name].Kill ();
			currentAnimations.Remove (characterToAdd.gameObject.name);
		}
		// A 0.2 s ease to the slot, then a 0.1 s rise of 0.2 units and a 0.1 s drop back, read as
		// a small hop.
		Sequence newSequence = new Sequence ();
		newSequence.Append (HOTween.To (characterToAdd.transform, 0.2f, new TweenParms ().Prop ("localPosition", charPos).Ease (EaseType.EaseInSine)));
		newSequence.Append (HOTween.To (characterToAdd.transform, 0.1f, new TweenParms ().Prop ("localPosition", new Vector3 (charPos.x, charPos.y + 0.2f, charPos.z)).Ease (EaseType.EaseInOutSine)));
		newSequence.Append (HOTween.To (characterToAdd.transform, 0.1f, new TweenParms ().Prop ("localPosition", charPos).Ease (EaseType.EaseInOutSine)));
		newSequence.Play ();
		currentAnimations.Add (characterToAdd.gameObject.name, newSequence);
		
	}


	
	public void RemoveCharacter (Character characterToRemove)
	{
		if (currentAnimations.ContainsKey (characterToRemove.gameObject.name)) {
			currentAnimations [characterToRemove.gameObject.name].Kill ();
			currentAnimations.Remove (characterToRemove.gameObject.name);
		}
		charactersOnSidewalk.Remove (characterToRemove);
		// Outside the sidewalk view the remaining characters keep their old slots until the next
		// reorganisation.
		if (!isSidewalkView) {
			return;
		}
		
		ReorganizeCharacters ();
		MakeCharactersWalk (null);
	}

	/// <summary>
	/// Passing null makes every character walk.
	/// </summary>
	private void MakeCharactersWalk (Character excludeCharacter)
	{
		foreach (Character character in charactersOnSidewalk) {
			if (character!= excludeCharacter) {
				character.IsWalking = true;
			}
		}
	}
	
	/// <summary>
	/// Lays the characters out left to right at targetPositionSpacing apart, centred on the origin;
	/// with 3 characters and spacing 3.5 the first x is -5.25 + 1.75 = -3.5, then 0 and 3.5.
	/// </summary>
	private void ReorganizeCharacters ()
	{
		Vector3 targetPosition = Vector3.zero;
		targetPosition.x -= charactersOnSidewalk.Count * 0.5f * targetPositionSpacing;
		targetPosition.x += targetPositionSpacing * 0.5f;

		foreach (Character character in charactersOnSidewalk) {
			targetPosition.z = 0;

			character.SetSidewalkPosition(targetPosition, true); 

			targetPosition.x += targetPositionSpacing;
		}
	}
	
	/// <summary>
	/// The camera's x in sidewalk-local space plus half the screen width in units
	/// (ScreenWidthInPixels divided by PixelsPerUnit, halved) plus 8, a point past the right screen
	/// edge.
	/// </summary>
	private Vector3 StartPositionRight ()
	{
		Vector3 startPosition2 = Vector3.zero;
		startPosition2.x = SidewalkSurface.transform.InverseTransformPoint (Camera.main.transform.position).x + (RoomDimensions.Instance.ScreenWidthInPixels / RoomDimensions.Instance.PixelsPerUnit * 0.5f + 8.0f);
		
		return startPosition2;
	}
	
	/// <summary>
	/// Mirrors StartPositionRight by subtracting the same offset, giving a point past the left
	/// screen edge.
	/// </summary>
	private Vector3 StartPositionLeft ()
	{
		Vector3 startPosition = Vector3.zero;
		startPosition.x = SidewalkSurface.transform.InverseTransformPoint (Camera.main.transform.position).x - (RoomDimensions.Instance.ScreenWidthInPixels / RoomDimensions.Instance.PixelsPerUnit * 0.5f + 8.0f);

		return startPosition;
	}
}
