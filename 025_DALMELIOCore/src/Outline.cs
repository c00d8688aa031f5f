/*
 * A tree node for an outline entry holding a title, page, x/y position, dest and target text, a
 * read-only flag and child items. It has no logic, so assigning items does not set each child's
 * Parent; callers keep both links in step.
 */
using System.Collections.Generic;

namespace DALMELIO.Core {
    public class Outline {
        private Outline _parent;

        public string title {
            get;
            set;
        }

        public int page {
            get;
            set;
        }
        public int x {
            get;
            set;
        }
        public int y {
            get;
            set;
        }
        public string dest {
            get;
            set;
        }
        public bool readOnly {
            get;
            set;
        }
        public string target {
            get;
            set;
        }

        public List<Outline> items {
            get;
            set;
        }
        public Outline Parent {
            get {
                return _parent;
            }
            set {
                _parent = value;
            }
        }

        public bool isLoadBookMark {
            get;
            set;
        }

        public Outline() {

        }
    }
}
