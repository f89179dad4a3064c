/*
 * Seven assay states with values 0 to 6, from UnAssay to TakeEffect.
 */
namespace DALREREL.TORNEVEL.SI.Application.Dtos
{
    public enum AssayStateEnum
    {
        UnAssay = 0,
        TestedAndUnBind = 1,
        TestedAndBinded = 2,
        UnOtherConfirm = 3,
        Reject = 4,
        Cancel = 5,
        TakeEffect = 6
    }
}
