/*
 * Holds a static method that returns a new keypromt page instance, and its private constructor
 * blocks instantiation.
 */
namespace __ASP {
    internal class FastObjectFactory_app_web_testmonitor {
        
        private FastObjectFactory_app_web_testmonitor() {
        }
        
        private static object Create_ASP_testmonitor_keypromt_aspx() {
            return new global::ASP.testmonitor_keypromt_aspx();
        }
    }
}
