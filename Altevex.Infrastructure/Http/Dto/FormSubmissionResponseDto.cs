/*
 * Shape of the JSON reply to a form post: numeric status plus message.
 */
namespace Altevex.Infrastructure.Http.Dto
{
    public class FormSubmissionResponseDto
    {
        public int    Status  { get; set; }
        public string Message { get; set; }
    }
}
