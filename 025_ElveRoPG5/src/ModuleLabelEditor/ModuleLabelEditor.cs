/*
 * Enums that choose a label format and a text alignment.
 */
namespace ElveRo.PG5.ModuleLabelEditor
{
    public enum Label_Type { pcd2label, pcd3label, pcd1label };
    public enum Text_Alignment { left, center, right };
}
