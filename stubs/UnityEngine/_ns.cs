namespace UnityEngine.UI {} namespace UnityEngine.Networking {} namespace UnityEngine.Events {} namespace UnityEngine.EventSystems {}
