/*
 * Abstract base for stat effects that either run out after a set time or last until something else
 * ends them. Subclasses implement Apply and Remove against CharacterStats. The owner calls Update
 * each tick: in Duration mode this adds TimeManager.deltaTime to an elapsed counter and turns it
 * into a 0–1 Progress, and the Done event fires when Progress reaches 1. The skill or item that
 * made the buff is kept only as IDs, because the icon is not serialized; LoadCachedIcon rebuilds
 * the icon from those IDs after loading.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Xml.Serialization;

using ProtoBuf;

/// <summary>
/// Saved data maps each ProtoInclude tag to a subclass, so existing tags must keep their numbers.
/// They must also stay clear of the base field tags 1–8.
/// </summary>
[System.Serializable]
[ProtoContract()]
[ProtoInclude(20, typeof(ArmorBuff))]
[ProtoInclude(30, typeof(AttackPowerBuff))]
[ProtoInclude(40, typeof(DamageMultiplierBuff))]
[ProtoInclude(50, typeof(SpellPowerBuff))]
[ProtoInclude(60, typeof(LifeAndDeathBuff))]
[ProtoInclude(70, typeof(MagicResistanceBuff))]
[ProtoInclude(80, typeof(PowerBuff))]
[ProtoInclude(90, typeof(DoubleXPBuff))]
[ProtoInclude(100, typeof(DoubleGoldBuff))]
public abstract class Buff {

    #region Events

    /// <summary>
    /// The field: target marks the event's hidden delegate field as not serialized, so listeners
    /// are never saved and must subscribe again after a load.
    /// </summary>
    [field: System.NonSerialized]
    public event UnityAction<Buff> Done;

    #endregion

    #region Protected Variables

    /// <summary>
    /// A value of -1 means no skill or item. LoadCachedIcon uses these IDs to find the icon again.
    /// </summary>
    [ProtoMember(1)] PlayerClassType m_cachedPlayerClass;
    [ProtoMember(2)] int m_cachedSkillID;
    [ProtoMember(3)] int m_cachedItemID;

    [ProtoMember(4)] float m_elapsedTime;
    [ProtoMember(5)] float m_duration;
    [ProtoMember(6)] BuffExpirationMode m_expirationMode;
    [ProtoMember(7)] bool m_hideInUI;
    [ProtoMember(8)] bool m_canBeSaved;
    [System.NonSerialized] Sprite m_icon;

    #endregion

    #region Properties

    /// <summary>
    /// Progress has no ProtoMember, so it is not saved. In Duration mode the next Update recomputes
    /// it from the saved elapsed time.
    /// </summary>
    [field: System.NonSerialized]
    public float Progress {get; private set; }
    public bool HideInUI {
        get { return m_hideInUI; }
        set { m_hideInUI = value; }
    }

    public bool CanBeSaved {
        get { return m_canBeSaved; }
        set { m_canBeSaved = value; }
    }

    #endregion

    #region Public Variables

    public bool IsDone { get { return (Progress >= 1); } }
    public Sprite Icon { get { return m_icon; } }
    public float Duration {
        get { return m_duration; }
        // The setter enforces a floor of 0.05 so UpdateByDuration never divides by zero. It does
        // not switch the buff into Duration mode.
        set { m_duration = Mathf.Max(value, 0.05f); }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// The IsDone guard means a second Expire, or an Expire after the timer has finished, does not
    /// raise Done again.
    /// </summary>
    public void Expire() {
        if (!IsDone) {
            Progress = 1;
            RaiseDoneEvent();
        }
    }

    /// <summary>
    /// Clears both Progress and elapsed time so the buff can run again. It raises no event.
    /// </summary>
    public void Reset() {
        Progress = 0;
        m_elapsedTime = 0;
    }

    /// <summary>
    /// In External mode every call sets Progress to 0, so only Expire can end the buff. For
    /// example, with a duration of 2 and a deltaTime of 0.5, Progress goes 0.25, 0.5, 0.75, 1, and
    /// Done fires on the fourth call.
    /// </summary>
    public bool Update() {
        if (!IsDone) {
            Progress = (m_expirationMode == BuffExpirationMode.Duration) ? UpdateByDuration() : 0;
            if (IsDone) RaiseDoneEvent();
        }
        return IsDone;
    }

    /// <summary>
    /// If both lookups succeed, the skill's icon wins. If neither does, the icon is cleared.
    /// </summary>
    public void LoadCachedIcon() {
        Skill skill = SkillDatabase.GetSkill(m_cachedPlayerClass, m_cachedSkillID);
        UsableItem item = ItemDatabase.GetUsable(m_cachedItemID);
        if (skill != null) {
            m_icon = skill.ScreenSlotIcon;
        }
        else if (item != null) {
            m_icon = item.screenSlotIcon;
        }
        else {
            m_icon = null;
        }
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Starts in External mode with a duration of 0; that value is never divided by because
    /// UpdateByDuration runs only in Duration mode.
    /// </summary>
    public Buff() {
        m_cachedPlayerClass = PlayerClassType.Warrior;
        m_cachedSkillID = -1;
        m_cachedItemID = -1;

        m_icon = null;
        m_elapsedTime = 0;
        m_duration = 0;
        m_expirationMode = BuffExpirationMode.External;
        Progress = 0;
        HideInUI = false;
        CanBeSaved = true;
    }

    public Buff(Skill skill): this() {
        m_cachedSkillID = skill.ID;
        m_cachedPlayerClass = skill.PlayerClass;
        m_icon = skill.ScreenSlotIcon;
    }

    /// <summary>
    /// Setting a duration also switches to Duration mode, using the same 0.05 floor as the Duration
    /// setter.
    /// </summary>
    public Buff(Skill skill, float duration): this(skill) {
        m_duration = Mathf.Max(duration, 0.05f);
        m_expirationMode = BuffExpirationMode.Duration;
    }

    public Buff(UsableItem item) : this() {
        m_cachedItemID = item.id;
        m_icon = item.screenSlotIcon;
    }

    public Buff(UsableItem item, float duration) : this(item) {
        m_duration = Mathf.Max(duration, 0.05f);
        m_expirationMode = BuffExpirationMode.Duration;
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// The result is clamped, so elapsed 1.2 over duration 1.0 gives 1, not 1.2.
    /// </summary>
    float UpdateByDuration() {
        m_elapsedTime += TimeManager.deltaTime;
        return Mathf.Clamp01(m_elapsedTime / m_duration);
    }

    /// <summary>
    /// Progress is left as it is. Once IsDone is true, Update no longer recomputes it, so this
    /// alone does not restart a finished buff.
    /// </summary>
    protected void ResetElapsedTime() {
        m_elapsedTime = 0;
    }
    #endregion

    #region Abstract Methods
    /// <summary>
    /// In the subclasses shown here, Remove undoes exactly what Apply did.
    /// </summary>
    public abstract void Apply(CharacterStats characterStats);
    public abstract void Remove(CharacterStats characterStats);
    #endregion

    #region Event Handlers
    void RaiseDoneEvent() {
        if (Done != null) {
            Done(this);
        }
    }
    #endregion
}
