using System.Collections;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Parent of the callouts of one layer (the HUD or the world). Creates loot callouts and hands
/// loot to the player through the callout's flight to the player's HUD.
/// </summary>
public class CalloutHost : MonoBehaviour
{
	public GameObject CalloutPrefab;

	int _giving;

	/// <summary>
	/// True while loot is still on its way to the player.
	/// </summary>
	public bool Giving
	{
		get { return _giving > 0; }
	}

	/// <summary>
	/// Creates a callout showing the loot: its callout icon, and the value of a stat bonus.
	/// </summary>
	public Callout Add(Loot loot)
	{
		Callout callout = Instantiate(CalloutPrefab).GetComponent<Callout>();
		Add(callout);
		callout.Icon = loot.CalloutIcon;
		StatBonus bonus = loot as StatBonus;
		callout.Text = bonus != null ? bonus.Value.ToString() : null;
		return callout;
	}

	public void Add(Callout callout)
	{
		callout.transform.SetParent(transform, false);
	}

	/// <summary>
	/// The callout grows at the source (the player when null), flies to the sidebar spot for the
	/// loot, and only then does the player receive it.
	/// </summary>
	public Coroutine GiveToPlayer(Loot loot, Transform source = null)
	{
		return StartCoroutine(DoGiveToPlayer(loot, source));
	}

	IEnumerator DoGiveToPlayer(Loot loot, Transform source)
	{
		Player player = GameManager.Instance.Player;
		if (source == null)
		{
			source = player.transform;
		}

		_giving++;
		Callout callout = Add(loot);
		yield return callout.GrowUp(source);
		StatBonus bonus = loot as StatBonus;
		if (bonus != null)
		{
			SoundEffectsController.PlayStatBonusSound(bonus);
		}
		yield return callout.Scaler.Pulse();

		LootCalloutTarget target = GameManager.Instance.Sidebar.GetLootTarget(loot);
		if (target != null)
		{
			yield return callout.MoveTo(target.transform, Vector2.zero);
			yield return callout.ShrinkDown(target.transform);
			if (target.Scaler != null)
			{
				target.Scaler.Pulse();
			}
		}
		Destroy(callout.gameObject);

		// Without a free hand the item stays on the player's node, where loot waits to be picked up.
		if (player.GetAvailableLootIndex(loot) < 0)
		{
			GameManager.Instance.Toaster.Show(ScriptLocalization.Get("Hands Full"), ScriptLocalization.Get("Hands Full Message"), null, string.Empty, false);
			player.HostNode.AddLoot(loot);
		}
		else
		{
			player.ReceiveLoot(loot);
		}
		_giving--;
	}
}
