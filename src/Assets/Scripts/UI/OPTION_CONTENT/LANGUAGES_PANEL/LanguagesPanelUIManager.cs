/// <summary>
/// Created on 2019-02-11
/// 
/// Control of language option panel
/// </summary>

using UnityEngine;

public class LanguagesPanelUIManager : MonoBehaviour {
        
        void Start() {

        }
        
        void Update() {

        }
}
