/*
 * Names four split criteria: date, size, year and folder.
 */
namespace Split_NSF
{
    enum SplitOption
    {
        Date,
        Size,
        Year,
        Folder,
    }
}
