namespace mivaVel.Legacy.Model {
    /// <summary>
    /// default(ContactState) is UP, not UNKNOWN, because UNKNOWN is last (3).
    /// </summary>
    public enum ContactState {
        UP,     // Finger in the air
        DOWN,   // Finger on the surface
        MOVE,   // Finger moving while on the surface
        UNKNOWN // State not set
    }
}
