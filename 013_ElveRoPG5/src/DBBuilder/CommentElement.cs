/*
 * Holds only a comment: both value-string methods return the comment text, the type string is
 * empty, and the element adds zero to the value size.
 */
namespace ElveRo.PG5.DBBuilder
{
    public class CommentElement : ADBElement
    {
        public CommentElement(string comment)
            : base(comment)
        {
        }

        public override string GetValueString()
        {
            return Comment;
        }
        public override string GetValueStringXX7()
        {
            return Comment;
        }
        public override string GetTypeStringXX7()
        {
            return "";
        }
        public override int GetValueSize()
        {
            return 0;
        }
    }
}
