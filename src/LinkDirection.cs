/*
 * Lists the directions a link can take: left, right, forward or input.
 */
using UnityEngine;

public enum LinkDirection
{
    Left,
    Right,
    Forward,
    Input
}
