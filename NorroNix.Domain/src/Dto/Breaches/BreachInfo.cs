/*
 * Models breach data in three levels: Emails holds a list of EmailBreaches, and each EmailBreaches
 * pairs one email and its EmailId with a list of BreachInfo records.
 */
namespace NorroNix.Domain.Dto.Breaches
{
    public class BreachInfo
    {
        /// <summary>
        /// The breach date is kept as a string, so no date parsing or format checking happens in
        /// this type.
        /// </summary>
        public string BreachDate { get; set; }

        /// <summary>
        /// BreachId, Id and EmailId are three separate integers. Methods such as ResolveBreachAsync
        /// and DeleteEmailAsync take one int id each.
        /// </summary>
        public int BreachId { get; set; }

        public int Id { get; set; }

        public int EmailId { get; set; }

        public string[] DataClasses { get; set; }

        public string Description { get; set; }

        public string Email { get; set; }

        public string Identifier { get; set; }

        public string LogoPath { get; set; }

        public bool Resolved { get; set; }

        public string Title { get; set; }

        public int PwnCount { get; set; }
    }

    public class EmailBreaches
    {
        public System.Collections.Generic.IList<BreachInfo> Breaches { get; set; }

        public int EmailId { get; set; }

        public string Email { get; set; }
    }

    public class Emails
    {
        public System.Collections.Generic.IList<EmailBreaches> Email { get; set; }
    }
}
