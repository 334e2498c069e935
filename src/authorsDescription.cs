/*
 * Turns one author record from the server JSON into read-only properties, which Authors binds to
 * and AuthorPage reads. Text fields are HTML-decoded, photo becomes a full URL under the site's
 * avatar folder, and the comic count becomes a French label.
 */
using Newtonsoft.Json.Linq;
using System.Net;

namespace RENNEDEX
{
    public class authorsDescription
    {
        public authorsDescription()
        {
        }
        public authorsDescription(JObject obj)
        {
            photo = App.website + "avatar/" + WebUtility.HtmlDecode((string)obj["photo"]);
            name = WebUtility.HtmlDecode((string)obj["name"]);
            description = WebUtility.HtmlDecode((string)obj["description"]);
            // The explicit int casts throw when authorId or count is missing or cannot be
            // converted, so the object is never built from such a record.
            authorId = (int)obj["authorId"];
            int nbBD = (int)obj["count"];
            // Only exactly 1 takes the singular: 1 gives "1 BD Numérique", while 0 gives "0 BD
            // Numériques".
            if (nbBD == 1)
            {
                count = nbBD + " BD Numérique";
            }
            else
            {
                count = nbBD + " BD Numériques";
            }
        }
        /// <summary>
        /// Private setters leave the properties settable only by the JSON constructor; the
        /// parameterless one leaves them null or 0.
        /// </summary>
        public string photo
        {
            get;
            private set;
        }
        public string name
        {
            get;
            private set;
        }

        public string description
        {
            get;
            private set;
        }

        public int authorId
        {
            get;
            private set;
        }

        public string count
        {
            get;
            private set;
        }
    }
}
