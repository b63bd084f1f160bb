/*
 * Moves a single ball under its own speed control and bounces it off the paddle, cups and walls.
 * Init puts the ball back at the start position and sets a downward launch, and Hide parks it out
 * of view. FixedUpdate raises the speed each physics step and then forces the body's velocity to
 * that speed. OnCollisionEnter reflects the velocity stored on the last step, bends shallow or
 * near-vertical angles away, and passes hits to Sound, Cups and the paddle. Player, Sound and Cups
 * are looked up by GameObject name in Awake, so those objects must exist in the scene.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    const float StartSpeed = 1;
    /// <summary>
    /// Counted in physics steps, not seconds: FixedUpdate holds the ball at the start position for
    /// 50 steps after Init.
    /// </summary>
    const int StartDelay = 50;
    const float MinSpeed = 20;
    const float MinAngle = 25;
    const float SpeedUpAmount = 0.008f;

    Vector3 _startPosition = Vector3.zero;
    Player _player;
    Sound _sound;
    Cups _cups;
    Rigidbody _body;
    Vector3 _velocity;
    float _speed;
    int _waitStart;
    bool _hidden;
    /// <summary>
    /// Starts at (1,1) so the first stuck check compares against a position other than the start
    /// point at the origin.
    /// </summary>
    Vector3 _lastPos = new Vector3(1,1);
    float _lastCollisionTime;
    string _lastCollisionName;
    float _lastStuckTime;

    void Awake() {
        _player = GameObject.Find("Player").GetComponent<Player>();
        _sound = GameObject.Find("Sound").GetComponent<Sound>();
        _cups = GameObject.Find("Cups").GetComponent<Cups>();
        _body = GetComponent<Rigidbody>();

        Hide();
    }

    public void Init() {
        _body.angularVelocity = Vector3.zero;
        _body.MovePosition(_startPosition);
        _speed = StartSpeed;
        _waitStart = StartDelay;
        // Horizontal direction is -1 or 1 and the vertical part lies between -3.5 and -1, so the
        // ball always launches downward, steeper than 45 degrees.
        int dirx = Random.value<0.5 ? -1 : 1;
        float diry = Random.Range(-3.5f, -1.0f);
            _body.velocity = new Vector3(dirx, diry).normalized * StartSpeed;

        _hidden = false;
        GetComponent<Renderer>().enabled = true;
    }

    public void Hide() {
        _hidden = true;
        GetComponent<Renderer>().enabled = false;
    }

    void Update() {
        // Debug aid: F12 writes the ball's position, speed and velocity to the log.
        if (Input.GetKeyDown(KeyCode.F12)) {
            Debug.Log($"pos: {transform.position.x},{transform.position.y},{transform.position.z} speed: {_speed}"
            + $" velocity: {_body.velocity.x},{_body.velocity.y},{_body.velocity.z}");
        }
    }

    void FixedUpdate() {
        // Hidden balls return before the bounds check, so LoseBall is never triggered while
        // parked.
        if (_hidden) {   // keep offscreen until ready
            _body.MovePosition(new Vector3(0, 22));
            return;
        }

        if (_waitStart > 0) {   // keep at start position until ready
            _body.MovePosition(_startPosition);
            _waitStart--;
            return;
        }

        // Below MinSpeed the ball also gains 2/(MinSpeed-speed), which grows as it nears 20. From
        // 1 it rises to 1.008 + 2/18.992, about 1.113. Because that term gets very large close to
        // 20, the clamp stops it overshooting. Above 20 only the 0.008 per step remains.
        _speed += SpeedUpAmount;
        if (_speed < MinSpeed) {
            _speed += 2/(MinSpeed-_speed);
            if (_speed > MinSpeed) {
                _speed = MinSpeed;
            }
        }

        // This test runs on every step the ball stays outside this vertical range, so LoseBall is
        // called repeatedly until the ball is hidden or reset.
        if (_body.position.y < -22 || _body.position.y > 30) {
            _player.LoseBall();
        }

        // Only the direction of the physics velocity is kept. Its magnitude is replaced by _speed,
        // so collisions never change the speed directly.
        _velocity = FixIfStuck(_body.velocity.normalized * _speed);
        _body.velocity = _velocity;
    }

    void OnCollisionEnter(Collision collision) {
        string colName = collision.collider.name;
        // The same collider hit again within 0.04 s is ignored, so one overlap cannot reflect the
        // ball twice and send it back into the object.
        if (colName == _lastCollisionName && Time.time - _lastCollisionTime <.04f) {
            return; // ignore collision with what we collided with last (that we're still stuck in)
        }
        _lastCollisionName = colName;
        _lastCollisionTime = Time.time;

        var contact = collision.GetContact(0);
        // Reflects _velocity, the value stored on the last FixedUpdate, rather than the body's
        // post-contact velocity. Only the first contact point's normal is used.
        _body.velocity = FixShallowAngles(Vector3.Reflect(_velocity, contact.normal));

        if (colName == "Player") {
            _sound.CanHit();
            if (_player._rotDiff != 0) {
                // Half of the paddle's _rotDiff is added to the speed. A negative value can slow
                // the ball, but never below MinSpeed.
                _speed += _player._rotDiff / 2;
                if (_speed < MinSpeed) {
                    _speed = MinSpeed;
                }
            }
        }
        else if (colName.StartsWith("Cup")) {
            Rigidbody body = collision.collider.gameObject.GetComponent<Rigidbody>();
            // Faster balls score more: at speed 30 the modifier is 30/20 = 1.5.
            float scoreModifier = _speed / MinSpeed;
            _cups.HitCup(body, contact.point, scoreModifier);
        }
        else if (colName=="Side Wall" || colName=="Ceiling") {
            _sound.WallBounce();
        }
    }

    Vector3 FixShallowAngles(Vector3 velocity) {  // fixes shallow angles to prevent infinite bounces between straight walls and the ceiling
        // Atan2 gives degrees in the range -180 to 180. Zero falls into the else branch and
        // becomes -25.
        float angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
        float newangle = angle;

        // Upward directions are kept between 25 and 155 degrees and kept out of the 65 to 115 band
        // around vertical. For example, 70 becomes 65 and 100 becomes 115. The downward branch
        // mirrors this with negative angles.
        if (angle>0) {
            if (angle<MinAngle) newangle=MinAngle;
            else if (angle>155) newangle=155;
            else if (angle<90 && angle>65) newangle=65;
            else if (angle>=90 && angle<115) newangle=115;
        } else {
            if (angle>-MinAngle) newangle=-MinAngle;
            else if (angle<-155) newangle=-155;
            else if (angle>-90 && angle<-65) newangle=-65;
            else if (angle<=-90 && angle>-115) newangle=-115;
        }

        // An angle that is already allowed keeps the reflected vector as it is. An adjusted one is
        // rebuilt at length _speed: 10 degrees becomes (speed·cos25, speed·sin25).
        if (angle!=newangle) {
            angle = newangle * Mathf.Deg2Rad;
            velocity = new Vector3(_speed * Mathf.Cos(angle), _speed * Mathf.Sin(angle));
        }
        return velocity;
    }

    Vector3 FixIfStuck(Vector3 velocity) {     // fix for ball getting stuck - send it back towards the centre
        // The ball counts as stuck when either axis is exactly equal to its value on the previous
        // step, not only when both are. It is then aimed at the origin at the current speed.
        if (_body.position.x == _lastPos.x || _body.position.y == _lastPos.y) {
            velocity = (Vector3.zero - transform.position).normalized * _speed;
            if (Time.time - _lastStuckTime <.04f) {
                _body.MovePosition(transform.position + velocity.normalized * 0.5f);  // getting stuck repeatedly means we still seem to be stuck - move us a bit more
            }
            _lastStuckTime = Time.time;
        }
        // Recorded on every call, so each check compares two consecutive physics steps.
        _lastPos = _body.position;
        return velocity;
    }
}
