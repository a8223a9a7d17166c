/*
 * A plain list of attachments with no extra behavior.
 */
using System.Collections.Generic;

namespace Obmevel.Report.Attachments
{
 internal class AttachmentCollection : List<Attachment>
 {
  public AttachmentCollection()
  {
  }
 }
}
