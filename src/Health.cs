using UnityEngine;

/// <summary>
/// Health class created for various objects that can be destoyed
/// </summary>
public class Health : MonoBehaviour
{
    public float health;
    public float maxHealth = 10.0f;

    // some items are linked like ship body and ship floor
    // if player damages floor it slightly damages ship body aswell as
    // if player takes damage on ship body it will be damaged too
    Health linkHealth;

    #region healthEvent

    public delegate void OnHealthUpdatedEvent(Health health);

    event OnHealthUpdatedEvent OnHealthUpdatedEvt;

	public event OnHealthUpdatedEvent OnHealthUpdated
    {
		add {
			OnHealthUpdatedEvt += value;
		}
		remove {
			OnHealthUpdatedEvt -= value;
		}
	}

    #endregion

    void Awake()
    {
        // Every object starts at full health.
        health = maxHealth;
    }

    /// <summary>
    /// sets the max health value
    /// </summary>
    public void SetValue(float hp, bool ignoreLinked = false)
    {
        // Copies the new max to the linked health too. Unless ignoreLinked is set, SetHealth also
        // pushes the current value to it.
        if (linkHealth)
        {
            linkHealth.maxHealth = hp;
        }
        maxHealth = hp;
        SetHealth(hp, ignoreLinked);
    }
    /// <summary>
    /// links this health and some other health ot the same value
    /// </summary>
    public void LinkHealths(Health link)
    {
        // The link is stored only on this side. The linked health takes this health's value at
        // once but does not itself forward changes back.
        if (linkHealth != link)
        {
            linkHealth = link;
            linkHealth.SetHealth(health);
        }
    }
    /// <summary>
    /// damages the value by the given amount
    /// </summary>
    public void DamgeFor(float dmg)
    {
        SetHealth(health - dmg);
    }
    /// <summary>
    /// get the ratio of health and maxhealth
    /// </summary>
	public float Ratio()
	{
		// Clamped so health above max or below 0 still gives a ratio from 0 to 1.
		return Mathf.Clamp01( health / maxHealth);
	}

    void SetHealth(float h, bool ignoreLinked = false)
    {
        health = h;
        if (linkHealth && !ignoreLinked)
        {
            // Passing true stops the linked health forwarding again, which prevents endless
            // recursion if both sides link to each other.
            linkHealth.SetHealth(h, true);
        }
        if (OnHealthUpdatedEvt != null)
        {
            OnHealthUpdatedEvt(this);
        }

        // Listeners are notified before the value is set to 0, so they can see a negative health.
        if (health <= 0)
        {
            Kill();
        }
    }

    /// <summary>
    /// kill this object, the object taht has this component attached must handle it onitself
    /// </summary>
    void Kill()
    {
        health = 0;
    }
}
