/*
 * Defines character action kinds and an interface for animations that attack, evade and return a
 * weapon.
 */
using UnityEngine;

public enum BFActionType
{
    None,
    Attack,
    Evade,
    Hit,
    Pause
}

public interface IBFCharacterAnimation
{
    void Attack();
    void Evade();

    BFWeapon GetWeapon();
}
