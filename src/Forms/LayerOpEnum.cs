/*
 * Layer operations paired as on/off, lock/unlock and freeze/thaw.
 */
namespace ObraRix.Forms {
    public enum LayerOpEnum {
        Open,
        Close,
        Locked,
        UnLocked,
        Freeze,
        UnFreeze,
    }
}
