/*
 * Holds a command's status code and body. Code is nullable, so the parameterless constructor
 * leaves it null.
 */
namespace JALDERA
{
    public class SendCommandResponse
    {
        public int? Code { get; set; }

        public string Content { get; set; }

        public SendCommandResponse() { }

        public SendCommandResponse(int code, string content)
        {
            this.Code = code;
            this.Content = content;
        }
    }
}
