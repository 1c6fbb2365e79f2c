// Stand-in for the Green Chakri game server: the form posts of WebServiceModule and the socket.io rooms
// and rounds, computed from its own state, seeded from seed.json. Settings: PORT, ROUND_SECONDS.
const http = require('http');
const { Server } = require('socket.io');
const seed = require('./seed.json');

const PORT = Number(process.env.PORT || 3018);
const ROUND_SECONDS = Number(process.env.ROUND_SECONDS || 30);
const GM_ID = '9';
const ROOM = 'GreenChakri';
const RESULT_PAUSE_SECONDS = 5;

const players = seed.players;
const winnings = Object.assign({}, seed.winnings); // unclaimed, by ur_id
const results = seed.results.map((n, i) => ({
  grst_id: String(i + 1), gm_id: GM_ID, slote_id: String(i + 1), result_no: String(n),
  result_color: 'green', ex: seed.ex[i], date_g: today(),
})).reverse(); // newest first
let bets = [];
let slot = results.length + 1;
let remain = ROUND_SECONDS;
let pause = 0;
let drawTime = clock(ROUND_SECONDS);

function today() { return new Date().toISOString().slice(0, 10); }
function clock(plus) { return new Date(Date.now() + plus * 1000).toTimeString().slice(0, 8); }
function byUserid(userid) { return players.find(p => p.userid === userid); }
function byUrId(urId) { return players.find(p => p.ur_id === urId); }

const replies = {
  getUserByUserid: f => byUserid(f.userid) || { code: 'not_found', message: 'No such player' },
  userInfoUpdate: f => {
    const p = byUrId(f.ur_id);
    if (!p) return { code: 'not_found' };
    p.user_status = f.user_status;
    p.device_name = f.device_name;
    return { code: 'success' };
  },
  checkUserLoginInfo: f => {
    const p = byUserid(f.userid);
    if (!p) return { code: 'not_found', message: 'No such player' };
    return p.is_blocked === '1' ? { code: 'blocked', message: 'Player is blocked' } : { code: 'success' };
  },
  getResults: f => results.filter(r => r.gm_id === f.gm_id).slice(0, Number(f.record) || 10),
  playGameNows: f => {
    const plays = JSON.parse(f.playData || '[]');
    if (remain <= 10) return { code: 'closed', message: 'No More Bet Please' };
    const total = plays.reduce((sum, p) => sum + Number(p.point), 0);
    const p = plays.length ? byUrId(plays[0].ur_id) : null;
    if (!p || total > Number(p.point)) return { code: 'insufficient', message: 'Insufficient Balance' };
    p.point = String(Number(p.point) - total);
    for (const play of plays) bets.push({ ur_id: p.ur_id, pred_game: play.pred_game, point: Number(play.point), slote_id: String(slot) });
    return { code: 'success' };
  },
  checkWin: f => ({ code: String(winnings[f.ur_id] || 0) }),
  drawClaimAll: f => {
    const p = byUrId(f.ur_id);
    if (!p) return { code: 'not_found' };
    p.point = String(Number(p.point) + (winnings[f.ur_id] || 0));
    winnings[f.ur_id] = 0;
    return { code: 'success' };
  },
};

const server = http.createServer((req, res) => {
  let body = '';
  req.on('data', chunk => { body += chunk; });
  req.on('end', () => {
    const match = /^\/fga\/WebServiceModule\/(\w+)\/?$/.exec(req.url);
    const form = {};
    for (const [key, value] of new URLSearchParams(body)) form[key] = value; // the last value wins
    const reply = match && replies[match[1]];
    console.log(`POST ${req.url} ${JSON.stringify(form)}`);
    res.writeHead(reply ? 200 : 404, { 'Content-Type': 'application/json' });
    res.end(JSON.stringify(reply ? reply(form) : { code: 'not_found', message: 'Unknown service' }));
  });
});

const io = new Server(server);
io.on('connection', socket => {
  console.log(`connect ${socket.id}`);
  socket.on('joinRoom', data => { console.log(`joinRoom ${JSON.stringify(data)}`); socket.join(data.roomId); });
  socket.on('leaveRoom', data => { console.log(`leaveRoom ${JSON.stringify(data)}`); socket.leave(data.roomId); });
  socket.on('NewLogin', data => { console.log(`NewLogin ${JSON.stringify(data)}`); socket.to(data.roomId).emit('NewLogin', data); });
  socket.on('disconnect', () => console.log(`disconnect ${socket.id}`));
});

function emit(name, data) {
  console.log(`${name} ${JSON.stringify(data)}`);
  io.to(ROOM).emit(name, data);
}

// A bet on the result wins 9 times its points, times ex when ex is not "0"
function settle(resultNo, ex) {
  for (const bet of bets.filter(b => b.slote_id === String(slot) && b.pred_game === String(resultNo))) {
    winnings[bet.ur_id] = (winnings[bet.ur_id] || 0) + bet.point * 9 * (ex === '0' ? 1 : Number(ex));
  }
  bets = bets.filter(b => b.slote_id !== String(slot));
}

// Each second a Timer; at 0 the result, then a pause while the wheel spins, then the next slot
setInterval(() => {
  if (pause > 0) {
    pause -= 1;
    if (pause > 0) return;
    slot += 1;
    remain = ROUND_SECONDS;
    drawTime = clock(ROUND_SECONDS);
    emit('GameStart', { roomId: ROOM, slote_id: String(slot), draw_date: today(), draw_time: drawTime });
    return;
  }
  remain -= 1;
  emit('Timer', { roomId: ROOM, sec: String(remain), slote_id: String(slot), draw_date: today(), draw_time: drawTime });
  if (remain > 0) return;
  const resultNo = Math.floor(Math.random() * 10);
  const ex = ['0', '0', '0', '2', '4'][Math.floor(Math.random() * 5)];
  // a result without bonus is kept with ex ""; the GameResult event says "0"
  results.unshift({ grst_id: String(slot), gm_id: GM_ID, slote_id: String(slot), result_no: String(resultNo), result_color: 'green', ex: ex === '0' ? '' : ex, date_g: today() });
  settle(resultNo, ex);
  emit('GameEnd', { roomId: ROOM, data: 'end', slote_id: String(slot) });
  emit('GameResult', { roomId: ROOM, result_no: String(resultNo), ex });
  pause = RESULT_PAUSE_SECONDS;
}, 1000);

server.listen(PORT, '127.0.0.1', () => console.log(`Green Chakri server stand-in on 127.0.0.1:${PORT}, rounds of ${ROUND_SECONDS} s`));
