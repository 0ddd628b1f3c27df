/*
 * Reasons a placement can fail; the values from TooLittleFlora onward are numbered from 10 upward.
 */
namespace Reus.Model.Requirements
{
    public enum FailureReason
    {
        None,
        TooCold,
        TooHot,
        IsNotPatchType,

        TooLittleFlora = 10,
        TooCrowded,
        TooSparse,
        TooLittleFertility,
        NotEnoughRoom,
        NoLakeNearby,
        Aspects
    }
}
