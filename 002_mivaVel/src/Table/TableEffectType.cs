/*
 * Two effect kinds; Instruction is listed first, so it is the zero default.
 */
namespace mivaVel.Table {
    public enum TableEffectType {
        Instruction,
        Compliment
    }
}
