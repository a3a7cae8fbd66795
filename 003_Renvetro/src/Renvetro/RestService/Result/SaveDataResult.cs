/*
 * Response to a save request, adding a tag list to the shared status and settings fields.
 */
using System.Collections.Generic;
using Renvetro.Data;

namespace Renvetro.RESTService.Result
{
    public class SaveDataResult : Objects.ExtendedStatusResult
    {
        public List<Tag> Tags { get; set; }
   
        public SaveDataResult() : base()
        {
 
        }

    }
}
