/*
 * Holds a string ID on an editor enemy icon object, with no behaviour.
 */
using UnityEngine;

public class BFEditorEnemyIcon : MonoBehaviour
{
    public string itsID = string.Empty;
}
