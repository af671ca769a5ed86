/*
 * Calls SetActive(true) on every ComicsPage beneath this object, inactive ones included, then
 * refreshes GlobalComicsPageProperties once.
 */
using ZenviRen.Cutscene;
using Melvezo;
using UnityEngine;

public class ComicsBookHelper : MonoBehaviour {
    void Awake() {
        ComicsPage[] _components = GetComponentsInChildren<ComicsPage>(true);
        foreach (ComicsPage _comicsPage in _components)
            _comicsPage.SetActive(true);
        GlobalComicsPageProperties.UpdatePropertyValues();
    }
}
