/*
 * Abstract MonoBehaviour base for combatants. Subclasses own health, energy, stats, buff storage
 * and the raw damage and heal rules. This class adds attacker-aware damage on top: it applies the
 * damage, heals the attacker by that attacker's LifeOnHit, and then reports the change in health.
 * The protected Raise helpers let subclasses fire the change events.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class Character : MonoBehaviour {	

	/// <summary>
	/// When raised from TakeDamage, amount is health after minus health before, so a hit arrives as
	/// a negative number.
	/// </summary>
	public delegate void DamageTakenDelegate(Character attacker, int amount);

    #region Events

    public virtual event UnityAction<Character> BuffsChanged;
    public virtual event UnityAction<Character> HealthChanged;
    public virtual event UnityAction<Character> EnergyChanged;
    public virtual event UnityAction<Character> HealthDepleted;
    public virtual event DamageTakenDelegate DamageTaken;

    #endregion

    #region Public Properties
    public virtual bool IsBlocking { get; set; }
    public bool AllowHealthRegen { get; set; }
    public bool AllowEnergyRegen { get; set; }

    #endregion

    #region Public Variables

    public abstract ICharacterStats Stats { get; }
    public abstract Faction Faction { get; }

    public abstract int Health {
        get;
        set;
    }

    public abstract int Energy {
        get;
        set;
    }

    public abstract int MaxDamageReduction {
        get;
    }

    public abstract int BuffCount { get; }

    #endregion

	#region Constructors
	protected Character() {}
	#endregion

    #region MonoBehavior
    /// <summary>
    /// Subclasses that override Awake need to call base so regeneration starts enabled and blocking
    /// starts off.
    /// </summary>
    protected virtual void Awake() {
        AllowHealthRegen = true;
        AllowEnergyRegen = true;
        IsBlocking = false;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Health is read before the damage, so the reported change includes any reduction the subclass
    /// applies. For example, health 100 and amount 30 reduced to 20 leaves 80 and reports -20. A
    /// null attacker skips life-on-hit.
    /// </summary>
    public void TakeDamage(Character attacker, int amount) {
        int originalHealth = Health;
        TakeDamage(amount);
        if (attacker != null) attacker.RestoreLifeOnHit();
        RaiseDamageTakenDelegate(attacker, Health - originalHealth);
    }

    /// <summary>
    /// Uses the protected overload, so no attacker is healed and DamageTaken is not raised.
    /// </summary>
    public void Kill() {
        TakeDamage(Stats.MaxHealth);
    }
    #endregion

    #region Abstract Methods

    /// <summary>
    /// Protected so outside callers go through the attacker-aware overload, which raises
    /// DamageTaken.
    /// </summary>
    protected abstract void TakeDamage(int amount);
    public abstract void Heal(int amount);
    public abstract void ConsumeEnergy(int amount);
    public abstract void RestoreEnergy(int amount);
    public abstract void AddBuff(Buff buff);
    public abstract void RemoveBuff(Buff buff);
    public abstract void RemoveBuff(int index);
    public abstract Buff GetBuff(int index);

    #endregion

    #region Protected Methods

    protected virtual void RaiseBuffsChangedEvent() {
        if (BuffsChanged != null) {
            BuffsChanged(this);
        }
    }

    protected virtual void RaiseHealthChangedEvent() {
        if (HealthChanged != null) {
            HealthChanged(this);
        }
    }

    protected virtual void RaiseEnergyChangedEvent() {
        if (EnergyChanged != null) {
            EnergyChanged(this);
        }
    }

    protected virtual void RaiseHealthDepletedEvent() {
        if (HealthDepleted != null) {
            HealthDepleted(this);
        }
    }
    protected void RaiseDamageTakenDelegate(Character attacker, int amount) {
        if (DamageTaken != null){
            DamageTaken(attacker, amount);
        }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Heals this character, as the attacker, by its own LifeOnHit stat, which LifeAndDeathBuff
    /// raises.
    /// </summary>
    void RestoreLifeOnHit() {
        Heal(Stats.LifeOnHit);
    }
    #endregion
}
