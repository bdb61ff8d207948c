/*
 * Declares a MonoBehaviour component with no fields or methods.
 */
using UnityEngine;
using System.Xml.Serialization;
                                  
  public class HighScoreFacebook : MonoBehaviour {

}
