/*
 * A named list type that holds the LocalFile entries of an update list.
 */
namespace DALMELIO.Core.AutoUpdateHelper
{
    using System.Collections.Generic;

    public class UpdateFileList : List<LocalFile>
    {
    }
}
