/*
 * Base for full-screen event scenes: it lifts the player out of the world into a letterbox UI,
 * plays a scene defined by a subclass, then puts the player back. StartSequence starts DoOpen,
 * which saves the player's world parent, position, layers and facing, pushes the camera state,
 * blurs and fades the background, moves the player into the letterbox and then calls the abstract
 * PlaySequence. Subclasses finish with EndSequence, which runs DoClose to pop the camera state,
 * reverse the blur and fade, call CleanUp to restore the player, and raise SequenceComplete.
 * RunCharacter moves characters with one coroutine per character, tracked in _runCoroutines and
 * counted in _movingCount.
 */
using UnityEngine;
using System.Collections;
using Colorful;
using UnityEngine.UI;
using System.Collections.Generic;

public abstract class EventSequence : MonoBehaviour 
{
	public Sprite Background { get; set; }
	public EventType Type;

	/// <summary>
	/// Camera TargetSize used while the event is open.
	/// </summary>
	public float Zoom = 3;
	protected Player _player = null;

    /// <summary>
    /// Black at 0.6 alpha, which BackgroundFader fades to on open and back from on close.
    /// </summary>
    Color _backgroundColor = new Color(0, 0, 0, 0.6f);

	public event System.Action SequenceStarted;
	public event System.Action SequenceComplete;

	protected IActionable _source = null;

	/// <summary>
	/// World-space spot where scenes start the player, computed once in Initialize.
	/// </summary>
	protected Vector2 _playerStart; 

	/// <summary>
	/// Number of runs in progress: raised when a DoRunCharacter starts, lowered when it finishes or
	/// is replaced, and reset to 0 by CleanUp.
	/// </summary>
	protected int _movingCount = 0;

	/// <summary>
	/// Active run coroutine per character, so a new run can stop the previous one for the same
	/// character.
	/// </summary>
	Dictionary<Character, Coroutine> _runCoroutines = null;

	/// <summary>
	/// True only from the end of DoOpen to the start of DoClose; subclasses check it before
	/// reacting to input.
	/// </summary>
	protected bool _interactable = false;

	protected Transform _letterbox;
	protected Image[] _backgroundImages;

    Animator _animator;
    Coroutine _closeCoroutine = null;

    /// <summary>
    /// Player world state captured by DoOpen and handed back by CleanUp through
    /// MoveCharacterBackToWorld.
    /// </summary>
    Transform _playerWorldParent;
    Vector2 _playerWorldPos;
    int _playerWorldLayer, _playerWorldSortingLayerID, _playerWorldSortingOrder;
    bool _playerWorldFacingLeft;

	protected virtual void Awake()
	{
		_player = GameManager.Instance.Player;

		_runCoroutines = new Dictionary<Character, Coroutine>();

        _animator = GetComponent<Animator>();

		_letterbox = transform.FindChild("LetterboxPanel");
		_backgroundImages = _letterbox.Find ("Background").GetComponentsInChildren<Image> ();
	}

	protected virtual void OnEnable()
    {
		
    }

	/// <summary>
	/// Set by Initialize; Start and StartSequence both check it, so Initialize runs once, whichever
	/// of them comes first.
	/// </summary>
	bool _initialized = false;

	protected virtual void Initialize()
    {
		_initialized = true;

		RectTransform rt = transform.parent.Find ("PlayerStart") as RectTransform;

		Vector3[] corners = new Vector3[4];
		rt.GetWorldCorners (corners);

		// Index 0 of GetWorldCorners is the bottom-left corner.
		_playerStart = corners [0];

		// Shifts the corner by half the player's event scale less one, left in x and up in y; for
		// an EventScale of (4, 4) the offset is (1, 1), flipped to (-1, 1).
		Vector2 offset = _player.EventScale / 2 - Vector2.one;
		offset.x = -offset.x;

		_playerStart += offset;
	}

    void Start()
    {
		if (!_initialized)
			Initialize ();
    }
		
	public virtual void StartSequence(IActionable source)
	{
		if (!_initialized)
			Initialize ();
		
		_source = source;

		if (GameControl.Instance.Tutorial && GameManager.Instance.World is TutorialWorld) {
			(GameManager.Instance.World as TutorialWorld).SkipTutorialButton.SetActive (false);
		}
		
		// SequenceStarted fires just after the open transition begins, not when it ends;
		// PlaySequence is only called once DoOpen finishes.
		StartCoroutine(DoOpen());

		if (SequenceStarted != null)
			SequenceStarted ();
	}

	protected void SetBackgroundSprites(Sprite background)
	{
		for(int i=0; i<_backgroundImages.Length; i++)
		{
			_backgroundImages [i].sprite = background;
		}
	}

	IEnumerator DoOpen()
	{
        // The world state must be saved before MoveCharacterIntoEvent reparents and rescales the
        // player, or CleanUp would restore the event values.
        _playerWorldParent = _player.transform.parent;
        _playerWorldPos = (Vector2)_player.transform.position;
        _playerWorldFacingLeft = _player.FacingLeft;
        _playerWorldLayer = _player.gameObject.layer;
        _playerWorldSortingLayerID = _player.Renderer.SortingLayerID;
        _playerWorldSortingOrder = _player.Renderer.SortingOrder;

        _animator.SetBool("Open", true);

        CameraController cameraController = GameManager.Instance.CameraController;

		Camera mainCamera = cameraController.Camera;
        GaussianBlur blur = mainCamera.GetComponent<GaussianBlur>();
        blur.enabled = !GameControl.IsMobile && SettingsMenu.UseCameraEffects;

        Image backgroundFader = transform.parent.Find("BackgroundFader").GetComponent<Image>();

        // PushState saves the camera so DoClose can bring it back with PopState.
        cameraController.PushState();
        cameraController.UseWorldOffset = false;
        cameraController.TargetPosition = _playerWorldPos;
        cameraController.TargetSize = Zoom;
        float startTime = Time.time;
        // Waits for both the camera move and the blur; time * 2 makes blur and fader reach full
        // after 0.5 s, e.g. at 0.25 s the blur is 0.5 and the fader alpha 0.3.
        while(cameraController.Moving || blur.Amount < 1.0f)
        {
            yield return null;
            float time = Time.time - startTime;
            blur.Amount = Mathf.Lerp(0, 1, time * 2.0f);
            backgroundFader.color = Color.Lerp(Color.clear, _backgroundColor, time * 2.0f);
        }

		MoveCharacterIntoEvent (_player);
		// Order 100 draws the player above the other event characters, which
		// MoveCharacterIntoEvent sets to 1.
		_player.Renderer.SortingOrder = 100;
        _player.FacingLeft = false;

		_interactable = true;

        PlaySequence();
	}
		
	public abstract void PlaySequence();

	public void EndSequence()
    {
        // Repeated calls while closing start only one DoClose; the field is cleared at the end of
        // DoClose.
        if(_closeCoroutine == null)
        {
            _closeCoroutine = StartCoroutine(DoClose());
            _player.Renderer.Alpha = 1.0f;
        }
    }

    IEnumerator DoClose()
    {
        _interactable = false;
        _animator.SetBool("Open", false);

        CameraController cameraController = GameManager.Instance.CameraController;
        GaussianBlur blur = cameraController.GetComponent<GaussianBlur>();
        Image backgroundFader = transform.parent.Find("BackgroundFader").GetComponent<Image>();

        cameraController.PopState();

        // A dead player keeps the world offset off after the camera state is popped.
        if (_player.Dead)
        {
            cameraController.UseWorldOffset = false;
        }

        float startTime = Time.time;
        // Dividing by 0.5 makes the reverse fade take half a second, matching DoOpen; the loop
        // also waits for the camera to finish returning.
        while (cameraController.Moving || blur.Amount > 0)
        {
            yield return null;
            float t = (Time.time - startTime) / 0.5f;
            blur.Amount = Mathf.Lerp(1, 0, t);
            backgroundFader.color = Color.Lerp(_backgroundColor, Color.clear, t);
        }
        
        blur.enabled = false;

        // CleanUp runs before SequenceComplete, so listeners such as EventView see the player
        // already back in the world.
        CleanUp();

		if (SequenceComplete != null)
			SequenceComplete ();

        _closeCoroutine = null;
    }

	protected void MoveCharacterIntoEvent(Character character)
    {
		// Parent all spawned objects to the letterbox
		character.transform.SetParent(_letterbox, false);

		// Converts the world-space EventScale into letterbox-local scale; y copies x so the
		// character scales uniformly.
		Vector2 scaled = _letterbox.InverseTransformVector (character.EventScale);
		scaled.y = scaled.x;

		character.transform.localScale = scaled;

		ChangeLayers.ChangeLayersRecursively(character.transform, "UI");
		character.Renderer.SortingLayerName = "GUI";
		character.Renderer.SortingOrder = 1;
	}

	protected void MoveCharacterBackToWorld(Character character, Transform parent, Vector3 position, int layer, int sortingLayerID, int sortingOrder, bool facingLeft)
	{
        character.transform.SetParent(parent);
        character.transform.position = position;
        // Scale goes back to one, not to any value saved before the event.
        character.transform.localScale = Vector3.one;

        ChangeLayers.ChangeLayersRecursively(character.transform, layer);
        character.Renderer.SortingLayerID = sortingLayerID;
        character.Renderer.SortingOrder = sortingOrder;
        character.FacingLeft = facingLeft;
	}

	protected virtual void CleanUp()
	{
		// EXCEPT FOR PLAYER, who is getting bounced back to his starting pos via MoveCharacterBackToWorld()
		foreach(Character key in _runCoroutines.Keys)
		{
			key.Moving = false; 
		}

		// Stops every coroutine on this component, including subclass scene coroutines and runs.
		StopAllCoroutines ();

		_runCoroutines.Clear ();

		_movingCount = 0;

		if (GameControl.Instance.Tutorial && GameManager.Instance.World is TutorialWorld) {
			(GameManager.Instance.World as TutorialWorld).SkipTutorialButton.SetActive (true);
		}

        MoveCharacterBackToWorld(_player, _playerWorldParent, _playerWorldPos, _playerWorldLayer, _playerWorldSortingLayerID, _playerWorldSortingOrder, _playerWorldFacingLeft);
	}

	protected Coroutine RunPlayer(Vector2 to, float speed = 8)
	{
		return RunCharacter(_player, to, speed);
	}

	protected Coroutine RunPlayer(Vector2 from, Vector2 to, float speed = 8)
	{
		return RunCharacter (_player, from, to, speed);
	}

	protected Coroutine RunCharacter(Character character, Vector2 to, float speed = 8)
	{
		return RunCharacter (character, character.transform.position, to, speed);
	}

	/// <summary>
	/// Stops any run already going for this character before starting the next, lowering
	/// _movingCount for the run that will not finish on its own.
	/// </summary>
	protected Coroutine RunCharacter(Character character, Vector2 from, Vector2 to, float speed = 8)
	{
		if (!_runCoroutines.ContainsKey (character))
			_runCoroutines.Add (character, null);

		if (_runCoroutines [character] != null) {
			StopCoroutine (_runCoroutines [character]);
			_movingCount--;
		}
		
		Coroutine run = StartCoroutine (DoRunCharacter(character, from, to, speed));
		// A run already at its target ends at once and removes its entry, so it is not stored.
		if (_runCoroutines.ContainsKey (character))
			_runCoroutines [character] = run;

		return run;
	}

	IEnumerator DoRunCharacter(Character character, Vector2 from, Vector2 to, float speed = 8)
	{
		_movingCount++;

		// Snaps to the start point, then moves toward the target by speed * deltaTime each frame;
		// MoveTowards lands exactly on the target, so the equality test ends the loop.
		character.transform.position = from;

		character.Moving = true;
		character.FacingLeft = to.x < from.x;

		while((Vector2)character.transform.position != to)
		{
			character.transform.position = 
				Vector2.MoveTowards (character.transform.position, to, speed * Time.deltaTime);

			yield return null;
		}

		character.Moving = false;

		_movingCount--;
        
		_runCoroutines.Remove (character);
	}

	public virtual void DoSelectedAction()
	{
		
	}

	/// <summary>
	/// Drops every subscriber of both events.
	/// </summary>
	public virtual void ResetEvents()
	{
		SequenceStarted = null;
		SequenceComplete = null;
	}
}
