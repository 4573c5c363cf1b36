/*
 * Contact form content: sender email, name, organisation and phone, the message with its subject,
 * a demo subject and a CallOrEmail string.
 */
namespace LayersDTO
{
    public class Contact
    {
        public string Email { get; set; }
        public string Name { get; set; }
        public string Organisation { get; set; }
        public string PhoneNumber { get; set; }
        public string Message { get; set; }
        public string CallOrEmail { get; set; }
        public string SubjectMessage { get; set; }
        public string DemoSubject { get; set; }
    }
}
