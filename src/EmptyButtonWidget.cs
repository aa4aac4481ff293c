/*
 * Subclasses ButtonWidget without adding or overriding anything.
 */
using UnityEngine;

public class EmptyButtonWidget : ButtonWidget{

}
