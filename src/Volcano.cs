/*
 * A clearable node that alternates between an active, smoking phase and a dormant, cleared one on
 * a year schedule. When an active volcano's eruption year is reached it goes dormant, floods
 * missing or empty side cells with Water, opens nearby cells and, when the player is in the same
 * area, queues its action; once dormant, the next scheduled year reactivates it. The action plays
 * an eruption event at turn start, or lets a player standing on it force dormancy.
 */
using UnityEngine;
using System.IO;

/** Type: ClearableNode
  * A node which erupts from time to time, flooding the empty cells beside it
  * and opening the area around it. Doing its action makes it go dormant.
  */
public class Volcano : ClearableNode {
    private int _eruptionYear;
	private ParticleSystemRenderer _smokeRenderer;

    protected override void Awake() {
        base.Awake();
	    _smokeRenderer = GetComponentInChildren<ParticleSystemRenderer>();
	    GameManager.Instance.YearChanged += OnYearChanged;
	    // The eruption year starts at zero, so the first eruption is scheduled 50–189 years after
	    // year 0.
	    GoActive();
    }

    protected override void OnDestroy() {
	    GameManager.Instance.YearChanged -= OnYearChanged;
	    base.OnDestroy();
    }

    public override void Initialize() {
	    base.Initialize();
	    _smokeRenderer.sortingOrder = Renderer.sortingOrder + 1;
    }

    public override void DoAction() {
	    // At turn start this plays the eruption event and reports completion when it ends;
	    // otherwise a player on the node makes it dormant at once.
	    if (GameManager.Instance.State == GameManager.GameState.TurnStarting) {
			GameManager.Instance.SpecialEventManager.ActionComplete += OnDiscoveryComplete;
			GameManager.Instance.SpecialEventManager.DoEvent(SpecialEventManager.SpecialEventType.Eruption, gameObject);
	    } else if (Characters.Contains(_player)) {
		    GoDormant();
		    ReportActionComplete();
	    }
    }

	private void OnDiscoveryComplete(IActionable obj) {
		GameManager.Instance.SpecialEventManager.ActionComplete -= OnDiscoveryComplete;
		ReportActionComplete();
	}

	private void OnYearChanged(int currentYear) {
		if (currentYear >= _eruptionYear) {
			if (!Cleared) {
				GoDormant();
				
				Coords worldAreaCoords = WorldAreaCoords;
				Direction[] sideDirections = DirectionHelper.SideDirections;
				for (int i = 0; i < sideDirections.Length; ++i) {
					Coords neighborCoords = worldAreaCoords + sideDirections[i];
					if (HostWorldArea.GetNodeAt(neighborCoords) == null || HostWorldArea.GetNodeAt(neighborCoords).type == NodeType.Empty) {
						Node water = NodeFactory.CreateNode(NodeType.Water);
						if (water != null) {
							HostWorldArea.PlaceNode(water, neighborCoords, true);
						}
					}
				}

				// Opens every cell within the 3×3 box whose SqrDistance to the volcano is at most
				// 1.
				int cells = 1;
				float radSqr = cells * cells;
				for (Coords coord = new Coords(worldAreaCoords.x - cells, worldAreaCoords.y - cells); coord.y <= worldAreaCoords.y + cells; ++coord.y) {
					for (coord.x = worldAreaCoords.x - cells; coord.x <= worldAreaCoords.x + cells; ++coord.x) {
						if (coord.SqrDistance(worldAreaCoords) <= radSqr) {
							HostWorldArea.Open(coord);
						}
					}
				}

				if (GameManager.Instance.Player.HostWorldArea == HostWorldArea) {
					GameManager.Instance.AddAction(this, 0);
				}
			} else if (Cleared) {
				GoActive();
			}
		}
	}

	private void GoDormant() {
		Cleared = true;
		// Adds 20–30 years to the year just reached, so dormancy lasts that long after an
		// eruption.
		_eruptionYear += UnityEngine.Random.Range(20, 31);
		_smokeRenderer.gameObject.SetActive(false);
	}

	private void GoActive() {
		_smokeRenderer.gameObject.SetActive(true);
		Cleared = false;
		// Adds 50–189 years (Range's int maximum is exclusive) before the next eruption.
		_eruptionYear += UnityEngine.Random.Range(50, 190);
	}

	public override void SaveObjects(BinaryWriter writer) {
		base.SaveObjects(writer);
		writer.Write((short)_eruptionYear);
	}

	public override void LoadObjects(BinaryReader reader) {
		base.LoadObjects(reader);
		_eruptionYear = reader.ReadInt16();
		// The loaded schedule replaces the one rolled in Awake, and smoke is shown only while not
		// cleared.
		_smokeRenderer.gameObject.SetActive(!Cleared);
		_smokeRenderer.sortingOrder = Renderer.sortingOrder + 1;
	}
}
