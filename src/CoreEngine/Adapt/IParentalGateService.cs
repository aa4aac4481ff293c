/*
 * Contract for the parental gate. BaseOpenUrlButton hands CreateUIView a success callback that
 * opens its link. The other overloads add a reject callback, a position or a scale.
 */
using UnityEngine;
using System;

public interface IParentalGateService {
    bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess);
    bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Vector3 positionUIView);
    bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Vector3 positionUIView, Vector3 localScaleUIView);
    bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Action<MonoBehaviour> parentalGateReject);
    bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Action<MonoBehaviour> parentalGateReject, Vector3 positionUIView, Vector3 localScaleUIView);
    /// <summary>
    /// The only variant taking a parent object; parent and reject default to null.
    /// </summary>
    bool CreateUIView2(Action<MonoBehaviour> parentalGateSuccess, GameObject parentUIView = null, Action<MonoBehaviour> parentalGateReject = null);
    bool CloseUIView();
}
