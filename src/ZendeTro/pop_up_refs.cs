/*
 * Exposes one TextMeshPro text reference as a public, inspector-assignable field.
 */
using TMPro;
using UnityEngine;

public class pop_up_refs : MonoBehaviour
{
    public TMP_Text txt_;
}
