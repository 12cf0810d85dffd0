/*
 * Declares a button type that adds nothing to NUIButton.
 */
using UnityEngine;

public class BetButton : NUIButton {
}
