using System;
using System.Collections;
using UnityEngine;
using I2.Loc;

/// <summary>
/// Anything that walks the map: the player, heroes, fodder, bosses and thunderstorms. Every stat
/// change is reported through PropertyChanged with the property's name and new value ("Life"
/// carries the LifespanTracker).
/// </summary>
public class Character : MonoBehaviour, IPropertyChangeNotifier, IActionable {
  protected const int Item1Slot = 0;
  protected const int Item2Slot = 1;
  protected const int Trait1Slot = 2;
  protected const int Trait2Slot = 3;
  private static readonly string[] _slotNames = { "Item1", "Item2", "Trait1", "Trait2" };
  private static readonly string[] _mateDifficultyNames = { "Easy", "Fair", "Hard", "Heroic", "Epic", "Legendary" };

  [SerializeField] private int _strength;
  [SerializeField] private int _damage;
  [SerializeField] private int _armor;
  [SerializeField] private int _money;
  [SerializeField] private int _fame;
  [SerializeField] private Vector2 _eventScale = Vector2.one;
  [SerializeField] private float _moveSpeed = 4f;
  public bool IsBoss;
  // 1 to 6 for the bosses' roars; 0 for everyone else.
  public int BossClass;
  public int MateDifficulty;

  private Equipment[] _equipment = new Equipment[4];
  private Abilities _abilities = new Abilities();
  private Gender _gender;
  private bool _facingLeft;
  private bool _initialized;
  private Animator _animator;
  private Coroutine _moveCoroutine;

  public event PropertyChangedDelegate PropertyChanged;
  public event Action<IActionable> ActionComplete;
  public event Action<Character> MoveStarted;
  public event Action<Character> MoveComplete;
  public event Action<Character> Died;

  public string Name {
    get {
      return name;
    }
    set {
      name = value;
      ReportPropertyChanged("Name", value);
    }
  }

  public Gender Gender {
    get {
      return _gender;
    }
    set {
      _gender = value;
      ReportPropertyChanged("Gender", value);
    }
  }

  public int Strength {
    get {
      return _strength;
    }
    set {
      _strength = value;
      ReportPropertyChanged("Strength", value);
    }
  }

  public int Damage {
    get {
      return _damage;
    }
    set {
      _damage = value;
      ReportPropertyChanged("Damage", value);
    }
  }

  public int Armor {
    get {
      return _armor;
    }
    protected set {
      _armor = value;
      ReportPropertyChanged("Armor", value);
    }
  }

  public int Money {
    get {
      return _money;
    }
    protected set {
      _money = value;
      ReportPropertyChanged("Money", value);
    }
  }

  public int Fame {
    get {
      return _fame;
    }
    protected set {
      _fame = value;
      ReportPropertyChanged("Fame", value);
    }
  }

  public Equipment[] Equipment {
    get {
      return _equipment;
    }
  }

  public Equipment Item1 {
    get {
      return _equipment[Item1Slot];
    }
    set {
      SetEquipment(Item1Slot, value);
    }
  }

  public Equipment Item2 {
    get {
      return _equipment[Item2Slot];
    }
    set {
      SetEquipment(Item2Slot, value);
    }
  }

  public Equipment Trait1 {
    get {
      return _equipment[Trait1Slot];
    }
    set {
      SetEquipment(Trait1Slot, value);
    }
  }

  public Equipment Trait2 {
    get {
      return _equipment[Trait2Slot];
    }
    set {
      SetEquipment(Trait2Slot, value);
    }
  }

  public Abilities Abilities {
    get {
      return _abilities;
    }
  }

  public Color HairColor {
    set {
      Rig.HairColor = value;
    }
  }

  public bool FacingLeft {
    get {
      return _facingLeft;
    }
    // The art faces right; facing left mirrors the rig, not the character, whose scale events set.
    set {
      _facingLeft = value;
      Rig.transform.localScale = new Vector3(_facingLeft ? -1f : 1f, 1f, 1f);
    }
  }

  public bool Moving {
    set {
      _animator.SetBool("Moving", value);
    }
  }

  public Vector2 EventScale {
    get {
      return _eventScale;
    }
  }

  public bool IsFodder {
    get;
    set;
  }

  public bool Dead {
    get;
    private set;
  }

  private Node _hostNode;
  /// <summary>
  /// The character leaves its previous node's list and joins the new one's, so setting it alone
  /// moves the character (SpiritStatue puts its boss on the statue this way).
  /// </summary>
  public Node HostNode {
    get {
      return _hostNode;
    }
    set {
      if (_hostNode != null && _hostNode != value) {
        _hostNode.Characters.Remove(this);
      }
      _hostNode = value;
      if (_hostNode != null && !_hostNode.Characters.Contains(this)) {
        _hostNode.Characters.Add(this);
      }
    }
  }

  public WorldArea HostWorldArea {
    get {
      return HostNode != null ? HostNode.HostWorldArea : null;
    }
  }

  public Coords WorldAreaCoords {
    get {
      return HostNode.WorldAreaCoords;
    }
  }

  public CharacterRig Rig {
    get;
    private set;
  }

  public CharacterRenderer Renderer {
    get;
    private set;
  }

  public CharacterController Controller {
    get;
    private set;
  }

  public LifespanTracker Life {
    get;
    private set;
  }

  protected virtual void Awake() {
    Rig = GetComponentInChildren<CharacterRig>();
    Renderer = GetComponent<CharacterRenderer>();
    Controller = GetComponent<CharacterController>();
    Life = GetComponent<LifespanTracker>();
    _animator = GetComponent<Animator>();

    Life.RemainingLifeChanged += OnRemainingLifeChanged;
    Life.LifespanReached += OnLifespanReached;
  }

  /// <summary>
  /// Runs once per character, however often it is added to an area: names heroes and bosses and
  /// initializes the controller.
  /// </summary>
  public void Initialize() {
    if (!_initialized) {
      _initialized = true;
      if (IsBoss) {
        Name = NameFactory.GenerateName(NameType.BOSSMONSTER);
      }
      else if (this is Hero) {
        NameType firstName = Gender == Gender.Female ? NameType.HEROFIRSTFEMALE : NameType.HEROFIRST;
        Name = NameFactory.GenerateName(firstName) + " " + NameFactory.GenerateName(NameType.HEROLAST);
      }
      if (Controller != null) {
        Controller.Initialize();
      }
    }
  }

  protected void MarkInitialized() {
    _initialized = true;
  }

  protected void ReportPropertyChanged(string propertyName, object value) {
    //EVENT
    if (PropertyChanged != null) {
      PropertyChanged(propertyName, value);
    }
  }

  public void ReportPropertyValues() {
    ReportPropertyChanged("Name", Name);
    ReportPropertyChanged("Gender", Gender);
    ReportPropertyChanged("Strength", Strength);
    ReportPropertyChanged("Damage", Damage);
    ReportPropertyChanged("Armor", Armor);
    ReportPropertyChanged("Money", Money);
    ReportPropertyChanged("Fame", Fame);
    ReportPropertyChanged("Life", Life);
    for (int i = 0; i < _equipment.Length; i++) {
      ReportPropertyChanged(_slotNames[i], _equipment[i]);
    }
  }

  private void OnRemainingLifeChanged(int remainingLife) {
    ReportPropertyChanged("Life", Life);
  }

  /// <summary>
  /// A move under way is completed first, so anyone counting moves is not left waiting. Only the
  /// player stays, for the game's end; any other character is destroyed, so a dead boss leaves its
  /// area (WorldArea.Boss is null again, as DoomTower and the save expect).
  /// </summary>
  private void OnLifespanReached(LifespanTracker life) {
    if (!Dead) {
      Dead = true;
      if (_moveCoroutine != null) {
        StopCoroutine(_moveCoroutine);
        _moveCoroutine = null;
        Moving = false;
        //EVENT
        if (MoveComplete != null) {
          MoveComplete(this);
        }
      }

      //EVENT
      if (Died != null) {
        Died(this);
      }

      if (!(this is Player)) {
        gameObject.SetActive(false);
        Destroy(gameObject);
      }
    }
  }

  #region Loot

  /// <summary>
  /// Loot lying on a node leaves it once taken, and the node destroys its host; carried loot has no
  /// host node.
  /// </summary>
  public void ReceiveLoot(Loot loot) {
    StatBonus statBonus = loot as StatBonus;
    Equipment equipment = loot as Equipment;
    LootPack lootPack = loot as LootPack;
    bool taken = true;

    if (statBonus != null) {
      AddToStat(statBonus.Type, statBonus.Value);
    }
    else if (equipment != null) {
      // Without a free slot of its kind the equipment is not taken.
      int index = GetAvailableLootIndex(equipment);
      taken = index >= 0;
      if (taken) {
        SetEquipment(index, equipment);
      }
    }
    else if (lootPack != null) {
      for (int i = 0; i < lootPack.Loot.Count; i++) {
        ReceiveLoot(lootPack.Loot[i]);
      }
    }

    if (taken && loot != null && loot.HostNode != null) {
      loot.HostNode.RemoveLoot(loot);
      loot.HostNode = null;
    }
  }

  /// <summary>
  /// Stat bonuses are subtracted and always count as removed. Equipment is matched by instance
  /// first, then by type; false when nothing matched.
  /// </summary>
  public bool RemoveLoot(Loot loot) {
    bool removed = false;
    StatBonus statBonus = loot as StatBonus;
    Equipment equipment = loot as Equipment;

    if (statBonus != null) {
      AddToStat(statBonus.Type, -statBonus.Value);
      removed = true;
    }
    else if (equipment != null) {
      int index = Array.IndexOf(_equipment, equipment);
      for (int i = 0; i < _equipment.Length && index < 0; i++) {
        if (_equipment[i] != null && _equipment[i].Type == equipment.Type) {
          index = i;
        }
      }
      if (index >= 0) {
        RemoveEquipment(index);
        removed = true;
      }
    }
    return removed;
  }

  /// <summary>
  /// No requirement (null) is always met; a stat bonus is met by a stat at least its value, and
  /// equipment by carrying one of its type.
  /// </summary>
  public bool HasLoot(Loot loot) {
    bool result = loot == null;
    StatBonus statBonus = loot as StatBonus;
    Equipment equipment = loot as Equipment;

    if (statBonus != null) {
      result = GetStat(statBonus.Type) >= statBonus.Value;
    }
    else if (equipment != null) {
      result = HasEquipment(equipment.Type);
    }
    return result;
  }

  public bool HasEquipment(EquipmentType type) {
    bool result = false;
    for (int i = 0; i < _equipment.Length; i++) {
      if (_equipment[i] != null && _equipment[i].Type == type) {
        result = true;
        break;
      }
    }
    return result;
  }

  public Equipment RemoveEquipment(int index) {
    Equipment equipment = _equipment[index];
    SetEquipment(index, null);
    return equipment;
  }

  /// <summary>
  /// The free slot that the loot would take: traits go to Trait1/Trait2, other equipment to
  /// Item1/Item2, -1 when both are taken. Loot that needs no slot gives 0.
  /// </summary>
  public int GetAvailableLootIndex(Loot loot) {
    int index = 0;
    Equipment equipment = loot as Equipment;

    if (equipment != null) {
      int first = equipment.IsTrait ? Trait1Slot : Item1Slot;
      if (_equipment[first] == null) {
        index = first;
      }
      else if (_equipment[first + 1] == null) {
        index = first + 1;
      }
      else {
        index = -1;
      }
    }
    return index;
  }

  public int GetStat(StatBonusType type) {
    int value = 0;
    switch (type) {
    case StatBonusType.Fame:
      value = Fame;
      break;
    case StatBonusType.Lifespan:
      value = Life.RemainingLife;
      break;
    case StatBonusType.Strength:
      value = Strength;
      break;
    case StatBonusType.Damage:
      value = Damage;
      break;
    case StatBonusType.Money:
      value = Money;
      break;
    case StatBonusType.Armor:
      value = Armor;
      break;
    }
    return value;
  }

  private void AddToStat(StatBonusType type, int value) {
    switch (type) {
    case StatBonusType.Fame:
      Fame += value;
      break;
    case StatBonusType.Lifespan:
      Life.Lifespan += value;
      break;
    case StatBonusType.Strength:
      Strength += value;
      break;
    case StatBonusType.Damage:
      Damage += value;
      break;
    case StatBonusType.Money:
      Money += value;
      break;
    case StatBonusType.Armor:
      Armor += value;
      break;
    }
  }

  protected void SetEquipment(int index, Equipment equipment) {
    _equipment[index] = equipment;
    _abilities.Refresh(_equipment);
    ReportPropertyChanged(_slotNames[index], equipment);
  }

  #endregion

  #region Mating

  public string MateDifficultyLevelName() {
    return ScriptLocalization.Get(_mateDifficultyNames[Mathf.Clamp(MateDifficulty, 1, 6) - 1]);
  }

  /// <summary>
  /// The fame a mate of difficulty 2 and up adds: 250 for each step above 1.
  /// </summary>
  public float MatingBonusAmount() {
    return (MateDifficulty - 1) * 250f;
  }

  #endregion

  #region Movement

  /// <summary>
  /// Walks to Controller.TargetNode and moves into it. Without a target, or with the current node as
  /// target, MoveStarted and MoveComplete are still raised, one right after the other.
  /// </summary>
  public void Move() {
    Node target = Controller != null ? Controller.TargetNode : null;

    //EVENT
    if (MoveStarted != null) {
      MoveStarted(this);
    }

    if (target != null && target != HostNode && !Dead && gameObject.activeInHierarchy) {
      _moveCoroutine = StartCoroutine(DoMove(target));
    }
    else if (MoveComplete != null) {
      MoveComplete(this);
    }
  }

  private IEnumerator DoMove(Node target) {
    Vector2 to = target.transform.position;
    if (to.x != transform.position.x) {
      FacingLeft = to.x < transform.position.x;
    }

    Moving = true;
    while ((Vector2)transform.position != to) {
      transform.position = Vector2.MoveTowards(transform.position, to, _moveSpeed * Time.deltaTime);
      yield return null;
    }
    Moving = false;

    // The node takes the character from its previous node, and area if it changes.
    target.AddCharacter(this, true, true);
    _moveCoroutine = null;

    //EVENT
    if (MoveComplete != null) {
      MoveComplete(this);
    }
  }

  #endregion

  #region Animation

  public void PlayAttack() {
    _animator.SetTrigger("Attack");
  }

  public void PlayRecoil() {
    _animator.SetTrigger("Recoil");
  }

  public void PlayVictory() {
    _animator.SetTrigger("Victory");
  }

  #endregion

  #region IActionable

  /// <summary>
  /// Anyone but a hero fights the player when they share a node.
  /// </summary>
  public bool HasAction() {
    Player player = GameManager.Instance.Player;
    return !(this is Hero) && !Dead && HostNode != null && player != null && HostNode == player.HostNode;
  }

  public void DoAction() {
    EventView eventView = GameManager.Instance.EventView;
    eventView.GetEvent(EventType.Combat).SequenceComplete += OnCombatComplete;
    eventView.StartEvent(EventType.Combat, this);
  }

  private void OnCombatComplete() {
    GameManager.Instance.EventView.GetEvent(EventType.Combat).SequenceComplete -= OnCombatComplete;

    //EVENT
    if (ActionComplete != null) {
      ActionComplete(this);
    }
  }

  #endregion
}
