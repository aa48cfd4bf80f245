using UnityEngine;
using Utils;

//==============================================================================
public class MappingPanelUIManager : BaseUIManager
{

}
