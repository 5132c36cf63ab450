using System;
using UnityEngine;

/// <summary>
/// Ages with GameManager.YearChanged: Age is the current year minus BirthYear, or 0 if Ageless (monsters
/// and bosses, whose life only combat takes). Whenever the remaining life changes and has run out,
/// LifespanReached is raised, unless Immortal.
/// </summary>
public class LifespanTracker : MonoBehaviour {
  [SerializeField] private int _lifespan;
  public bool Immortal;
  public bool Ageless;

  public event Action<int> RemainingLifeChanged;
  public event Action<LifespanTracker> LifespanReached;

  public int Lifespan {
    get {
      return _lifespan;
    }
    set {
      _lifespan = value;
      OnLifeChanged();
    }
  }

  public int BirthYear {
    get;
    set;
  }

  public int Age {
    get {
      return Ageless ? 0 : GameManager.Instance.CurrentYear - BirthYear;
    }
  }

  public int RemainingLife {
    get {
      return _lifespan - Age;
    }
  }

  public int TopLifespanReached {
    get;
    private set;
  }

  private void Awake() {
    BirthYear = GameManager.Instance.CurrentYear;
    TopLifespanReached = _lifespan;
    GameManager.Instance.YearChanged += OnYearChanged;
  }

  private void OnDestroy() {
    if (GameManager.Instance != null) {
      GameManager.Instance.YearChanged -= OnYearChanged;
    }
  }

  public void Initialize(int lifespan, int age) {
    BirthYear = GameManager.Instance.CurrentYear - age;
    TopLifespanReached = lifespan - age;
    Lifespan = lifespan;
  }

  private void OnYearChanged(int currentYear) {
    OnLifeChanged();
  }

  private void OnLifeChanged() {
    TopLifespanReached = Mathf.Max(TopLifespanReached, RemainingLife);

    //EVENT
    if (RemainingLifeChanged != null) {
      RemainingLifeChanged(RemainingLife);
    }
    if (!Immortal && RemainingLife <= 0 && LifespanReached != null) {
      LifespanReached(this);
    }
  }
}
