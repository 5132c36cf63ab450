/*
 * Forest event scene: the player runs to a treasure chest, opens it and receives the forest's
 * loot, and the forest is marked cleared before the scene ends.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public class ForestEvent : EventSequence
{
	public Sprite ClosedTreasureChest;
	public Sprite OpenTreasureChest;

	RectTransform _treasureChest;
	Image _treasureChestImage;

	Forest _hostForest;

	protected override void Awake()
	{
		base.Awake ();

		_treasureChest = _letterbox.Find ("TreasureChest") as RectTransform;
		_treasureChestImage = _treasureChest.GetComponent<Image> ();
	}

	protected override void OnEnable()
	{
		base.OnEnable ();

		// Reset to closed on each activation, because GetTreasureChest leaves the open sprite in
		// place.
		_treasureChestImage.sprite = ClosedTreasureChest;
	}

	public override void StartSequence(IActionable source)
	{
		base.StartSequence (source);

		// The source is cast to Forest; the background comes from its world area's skin.
		_hostForest = _source as Forest;

		SetBackgroundSprites (_hostForest.HostWorldArea.Skin.ForestBackground);
	}

	public override void PlaySequence()
	{
		StartCoroutine (GetTreasureChest());
	}

	IEnumerator GetTreasureChest()
	{
		// Target is the chest's bottom-left point in world space, offset by (-1, 0.8), the same
		// offset ShopEvent uses for its slots.
		Vector2 playerTreasurePos = (Vector2)_treasureChest.TransformPoint(_treasureChest.rect.min) + new Vector2(-1, 0.8f);
		yield return RunPlayer (_playerStart, playerTreasurePos, 16.0f);

		_player.PlayVictory ();

		_treasureChestImage.sprite = OpenTreasureChest;

		yield return GameManager.Instance.HudCalloutHost.GiveToPlayer (_hostForest.Loot, _treasureChest.transform);

		// Cleared is set only after the loot callout finishes.
		_hostForest.Cleared = true;

		EndSequence ();
	}
}
