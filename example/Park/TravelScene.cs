using UnityEngine;

public static class TravelScene {
    public static void Register() {
    }

    public static void AddToPark(Transform room) {
    }
}
