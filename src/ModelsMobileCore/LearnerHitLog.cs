/*
 * Record of one learner hit with a type ID, a resource ID, a user Guid and a creation time. The
 * nested LearnerHitLogType enum numbers three view kinds from 1 to 3.
 */
using System;

namespace ModelsMobileCore
{
    public class LearnerHitLog
    {
        public enum LearnerHitLogType
        {
            NodeView = 1,
            NodeDDItemView = 2,
            EduPhotoView = 3
        }

        public int PK_LearnerHitLogID { get; set; }
        public int FK_HitTypeID { get; set; }
        public int FK_HitResourceID { get; set; }
        public DateTime DateCreated { get; set; }
        public Guid FK_UserID { get; set; }
    }


}
