/*
 * Declares an empty class with no members, state or behaviour.
 */
namespace Split_NSF
{
    class NSF_MessageClass
    {
    }
}
