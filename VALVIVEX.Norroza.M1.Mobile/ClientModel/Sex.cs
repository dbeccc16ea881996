/*
 * Enumerates sex values 0 to 4, all from API level 1. Its remarks reuse
 * CommonDoc.REMARKS_SEX_PARSER. Unknown is 0 and is the default.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    [Changelog(1, null)]
    [ElementDocumentation("Represents the gender", Remarks = CommonDoc.REMARKS_SEX_PARSER)]
    public enum Sex
    {
        [Changelog(1, null)]
        Unknown = 0,
        [Changelog(1, null)]
        Male = 1,
        [Changelog(1, null)]
        Female = 2,
        [Changelog(1, null)]
        Undetermined = 3,
        [Changelog(1, null)]
        Divers = 4
    }
}
