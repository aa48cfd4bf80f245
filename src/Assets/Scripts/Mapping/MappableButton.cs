/*
 * Extends CustomButton with one public ControllerButtonType field, buttonType.
 */
using UnityEngine;

public class MappableButton : CustomButton
{
    public ControllerButtonType buttonType;
}
